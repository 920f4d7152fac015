/*
 * Gives input zones increasing ids from 1, one per call.
 */
namespace UIManager.InputSystem
{
	public static class InputZoneIdProvider
	{
		private static int _lastId = 0;

		public static int GetNextInputZoneId()
		{
			return ++_lastId;
		}
	}
}
