using System;

namespace Prisaro.Type
{
	/// <summary>
	/// Unix time in seconds, the unit of the server's dates.
	/// </summary>
	public static class Timestamp
	{
		public static int now
		{
			get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
		}
	}
}
