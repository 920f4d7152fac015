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
		public virtual void Dispose()
		{
			PlayerLoop.Quit();
			PlayerPrefs.DeleteAll();
		}
	}
}
