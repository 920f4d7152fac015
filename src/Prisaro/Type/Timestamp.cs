using System;
using UnityEngine;

namespace Prisaro.Type
{
	/// <summary>
	/// Unix time in seconds, the unit of the server's dates. It follows the engine's time: the wall
	/// clock at start plus the real time since startup.
	/// </summary>
	public static class Timestamp
	{
		private static readonly int _start = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

		public static int now
		{
			get { return _start + (int)Time.realtimeSinceStartup; }
		}
	}
}
