namespace UIManager
{
	public static class StringFormatter
	{
		/// <summary>
		/// A count of seconds as "hh:mm:ss". Hours, then minutes, are left out when they are zero and
		/// not asked for: 65 gives "00:01:05", or "01:05" with showHours false.
		/// </summary>
		public static string GetFormatedTime(int seconds, bool showHours = true, bool showMinutes = true)
		{
			if (seconds < 0)
				seconds = 0;
			int hours = seconds / 3600;
			int minutes = seconds / 60 % 60;
			string time = (seconds % 60).ToString("00");
			if (showMinutes || showHours || hours > 0 || minutes > 0)
				time = minutes.ToString("00") + ":" + time;
			if (showHours || hours > 0)
				time = hours.ToString("00") + ":" + time;
			return time;
		}
	}
}
