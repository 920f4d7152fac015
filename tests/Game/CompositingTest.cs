/*
 * Starts the main scene and bakes textures through the compositing service. Rider item textures
 * are combined into one grid texture, and a horse texture is rendered through a camera and a quad.
 */
using System.Collections.Generic;
using Prisaro.Model;
using Prisaro.Service;
using Prisaro.Type.Enum;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
	public class CompositingTest : GameWorld
	{
		private static Renderer Textured(string parameter, Texture texture)
		{
			Renderer renderer = new GameObject("item").AddComponent<Renderer>();
			renderer.material.SetTexture(parameter, texture);
			return renderer;
		}

		/// <summary>
		/// Fills a size by size texture with one color.
		/// </summary>
		private static Texture2D Filled(int size, Color color)
		{
			Texture2D texture = new Texture2D(size, size);
			Color[] pixels = new Color[size * size];
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = color;
			texture.SetPixels(0, 0, size, size, pixels);
			return texture;
		}

		[Fact]
		public void RiderItemsAreCopiedIntoTheirGridRegionWithAlphaRemapped()
		{
			StartMain();
			int size = CompositingModel.COMPOSITED_RIDER_TEXTURE_RESOLUTION;
			Dictionary<ItemSubCategoryType, Renderer> rider = new Dictionary<ItemSubCategoryType, Renderer>
			{
				{ ItemSubCategoryType.HELMET, Textured(ShaderModel.RIDER_SHADER_PARAM, Filled(size, new Color(1f, 0f, 0f, 0f))) },
				{ ItemSubCategoryType.BOOTS, Textured(ShaderModel.RIDER_SHADER_PARAM, Filled(size, new Color(0f, 0f, 1f, 0.6f))) }
			};
			Texture2D composite = Service<CompositingService>().CompositeRiderTexture(rider);
			int half = size / 2;
			// The helmet's alpha 0 reads as 0.5 and the boots' 0.6 as 0.8, which fits 0.5 + a / 2
			// (for example, 0.5 + 0.6 / 2 = 0.8). The helmet lands at the top-left pixel and the
			// boots at the bottom-right.
			Assert.Equal(new Color(1f, 0f, 0f, 0.5f), composite.GetPixels(0, size - 1, 1, 1)[0]);
			Assert.Equal(new Color(0f, 0f, 1f, 0.8f), composite.GetPixels(size - 1, 0, 1, 1)[0]);
			// The pixels on either side of the centre, where neither item's region lies, stay
			// transparent black.
			Assert.Equal(new Color(0f, 0f, 0f, 0f), composite.GetPixels(half - 1, half - 1, 1, 1)[0]);
			Assert.Equal(new Color(0f, 0f, 0f, 0f), composite.GetPixels(half, half, 1, 1)[0]);
		}

		[Fact]
		public void TheHorseTextureIsRenderedAtItsOwnSizeAndTheCameraGivenBack()
		{
			StartMain();
			Camera camera = new GameObject("compositing").AddComponent<Camera>();
			camera.aspect = 1.5f;
			Renderer quad = new GameObject("quad").AddComponent<Renderer>();
			Texture2D coat = new Texture2D(64, 64);
			Renderer horse = Textured("_Coat", coat);
			Texture2D baked = Service<CompositingService>().CompositeHorseTexture(camera, quad, horse, new List<string> { "_Coat" });
			// The quad ends up with the horse's coat texture on its material.
			Assert.Same(coat, quad.sharedMaterial.GetTexture("_Coat"));
			Assert.Equal(64, baked.width);
			// The camera's target texture and its aspect of 1.5 are back as they were, and the
			// baked texture keeps the coat's width of 64.
			Assert.Null(camera.targetTexture);
			Assert.Equal(1.5f, camera.aspect);
		}
	}
}
