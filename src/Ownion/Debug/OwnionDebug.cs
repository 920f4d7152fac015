/*
 * Filters messages by a bit mask and writes them to the Unity console and to a text file. All
 * state is static, so every caller shares one writer, one line counter and the hide switches.
 * After Dispose, each later Log reopens the file for appending and closes it again at the end of
 * the call.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Ownion.EventDispatcher;
using Ownion.Event;
using Ownion.Controller;
using Ownion.Context;
using Ownion.Type;
using System.IO;

namespace Ownion.Debug
{
	/// <summary>
	/// This Debug class allows to filter logs based on the level assigned
	/// to it. It is also possible to hide all logs in console, for mobile deployment or
	/// experimental features
	/// </summary>
	public class OwnionDebug
	{

		/// <summary>
		/// As debugLevel, this lets every nonzero flag pass the filter.
		/// </summary>
		public static readonly uint ALL = 0xFFFFFFFF;

        public static uint debugLevel
        {
            set
            {
                _debugLevel = value;
            }
            get
            {
                return _debugLevel;
            }
        }
        public static bool hideConsole
        {
            set
            {
                _hideConsole = value;
            }
            get
            {
                return _hideConsole;
            }
        }
        public static bool hideLog
        {
            set
            {
                _hideLog = value;
            }
            get
            {
                return _hideLog;
            }
        }

        /// <summary>
        /// Zero by default, so no flag passes until a level is set, yet Log still opens the file
        /// and counts calls.
        /// </summary>
        static uint _debugLevel = 0;

		static StreamWriter _logFile = null;

		static bool _dispose = false;

        static bool _hideConsole = false;
        static int _numLine = 0;
        static bool _hideLog = false;
		/// <summary>
		/// Logs the message to the console and the log file when the flag matches the debug level.
		/// The EXCEPTION level writes the message to the log file and throws it.
		/// </summary>
		public static void Log(string message, OwnionLogType flag, LogLevel logLevel)
		{
            if (_logFile == null)
            {
                // The second argument is the append switch: before any Dispose the file is
                // overwritten on first use, and after it the file is appended to.
                _logFile = new StreamWriter("OwnionLog.txt", _dispose);
            }
            if (((uint)flag & _debugLevel) != 0)
			{
                DateTime d = DateTime.Now;
                // The arguments are reordered into time, level, flag, then message.
                string toLog = string.Format("{0} {1} {3} : {2}", d, logLevel, message, flag);
                if (logLevel == LogLevel.LOG)
                {
                if(!_hideConsole)
                    UnityEngine.Debug.Log(toLog);
                // The file line is skipped only when hideLog is set and the app runs on a mobile
                // platform.
                if(!_hideLog || !Application.isMobilePlatform)
						_logFile.WriteLine(toLog);
                }
                else if(logLevel == LogLevel.WARNING)
                {
                    if(!_hideConsole)
                        UnityEngine.Debug.LogWarning(toLog);
                    if(!_hideLog || !Application.isMobilePlatform)
						_logFile.WriteLine(toLog);
                }
                else if(logLevel == LogLevel.ERROR)
                {
                    if(!_hideConsole)
					UnityEngine.Debug.LogError(toLog);
                    if(!_hideLog || !Application.isMobilePlatform)
						_logFile.WriteLine(toLog);
                }
                else if (logLevel == LogLevel.EXCEPTION)
                {
                   
                    if (!_hideLog || !Application.isMobilePlatform)
                        _logFile.WriteLine(toLog);
                    // The throw leaves before the counter and flush below, so this call is not
                    // counted.
                    throw new UnityException(toLog);
                }
			}

            _numLine ++;
            // Counts calls whether or not they passed the filter, flushing on the 101st and then
            // starting again from zero.
            if(_numLine > 100)
            {
                _numLine = 0;
                _logFile.Flush();
            }
            if (_dispose)
            {
                Dispose();
            }
		}

        internal static void Dispose()
        {
            _dispose = true;
            if (_logFile != null)
            {
                _logFile.Close();
                _logFile.Dispose();
                _logFile = null;
            }
        }
	}
}
