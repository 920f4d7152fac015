using System;
using System.Runtime.InteropServices;

namespace Prisaro.Service
{
	/// <summary>
	/// The game's settings, kept in the native SDK's game preferences under the keys below.
	/// </summary>
	public static class MSDKGamePreferences
	{
		public const string PREF_SFX_VOLUME = "sfx_volume";
		public const string PREF_MUSIC_VOLUME = "music_volume";

		/// <summary>
		/// Gives defaultValue while the key has never been set.
		/// </summary>
		public static float GetFloat(string key, float defaultValue)
		{
			IntPtr nativeKey = Marshal.StringToHGlobalAnsi(key);
			float value = MSDK.GamePreferences_GetFloat(nativeKey, defaultValue);
			Marshal.FreeHGlobal(nativeKey);
			return value;
		}

		public static void SetFloat(string key, float value)
		{
			IntPtr nativeKey = Marshal.StringToHGlobalAnsi(key);
			MSDK.GamePreferences_UpdateFloat(nativeKey, value);
			Marshal.FreeHGlobal(nativeKey);
			MSDK.GamePreferences_Flush();
		}
	}
}
