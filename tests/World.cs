using System;
using UnityEngine;
using Xunit;

// The engine stand-in is one world per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>Base of the tests that run scenes: the world is emptied after each test.</summary>
	public abstract class World : IDisposable
	{
		/// <summary>The tests start from empty preference stores: what an earlier run saved is deleted.</summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void EmptyStores()
		{
			System.IO.File.Delete("PlayerPrefs.txt");
			System.IO.File.Delete("GamePreferences.txt");
		}

		public virtual void Dispose()
		{
			PlayerLoop.Quit();
			PlayerPrefs.DeleteAll();
		}
	}
}
