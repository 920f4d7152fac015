/*
 * Registers an inactive prefab under a resource path, starts the main scene and checks how the
 * asset pool hands out, takes back and destroys instances.
 */
using Assets.Source.Service;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
	public class AssetPoolTest : GameWorld
	{
		private static readonly string PATH = "Prefabs/Fence";

		private AssetPoolService StartPool()
		{
			GameObject prefab = new GameObject("Fence");
			// The prefab stays inactive, while each instance from the pool comes out active.
			prefab.SetActive(false);
			Resources.Add(PATH, prefab);
			StartMain();
			return Service<AssetPoolService>();
		}

		[Fact]
		public void AReturnedInstanceIsReusedAndAnotherIsMadeWhenNoneIsFree()
		{
			AssetPoolService pool = StartPool();
			GameObject first = pool.LoadGameObject(PATH);
			Assert.True(first.activeSelf);
			pool.DestroyAsset(PATH, first);
			Assert.False(first.activeSelf);
			// A returned instance is deactivated and handed out again before any new one is made.
			Assert.Same(first, pool.LoadGameObject(PATH));
			GameObject second = pool.LoadGameObject(PATH);
			Assert.NotSame(first, second);
		}

		[Fact]
		public void AnObjectOutsideThePoolOrDestroyedOnPurposeIsDestroyed()
		{
			AssetPoolService pool = StartPool();
			GameObject stray = new GameObject("stray");
			GameObject fence = pool.LoadGameObject(PATH);
			pool.DestroyAsset("Prefabs/Other", stray);
			pool.DestroyAsset(PATH, fence, true);
			// Unity destroys objects at the end of the frame, and a destroyed object then compares
			// equal to null.
			PlayerLoop.RunFrame();
			Assert.True(stray == null);
			Assert.True(fence == null);
			// After a forced destroy, the pool makes a new instance.
			Assert.NotSame(fence, pool.LoadGameObject(PATH));
		}
	}
}
