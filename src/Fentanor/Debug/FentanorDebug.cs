/*
 * Static logger that filters messages by bit masks, writes passing ones to the Unity console and
 * to FentanorLog.txt, and throws for exceptions. Log opens the file lazily and Dispose closes it;
 * after that, every Log call reopens it in append mode and closes it again.
 */
using System;
using System.IO;

namespace Fentanor.Debug
{
	public class FentanorDebug
	{
		public static readonly uint ALL = uint.MaxValue;
		
		public static uint debugLevel
		{
			get{ return _debugLevel; }
			set{ _debugLevel = value; }
		}
		
		public static uint priorityLevel
		{
			get{ return _priorityLevel; }
			set{ _priorityLevel = value; }
		}
		
		public static bool hideConsole
		{
			get{ return _hideConsole; }
			set{ _hideConsole = value; }
		}

		public static bool hideLog
		{
			get{ return _hideLog; }
			set{ _hideLog = value; }
		}
		
		#region Implementation
		/// <summary>
		/// Logs the message according to the specified flag and LogLevel.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="flag">Flag.</param>
		/// <param name="logLevel">Log level.</param>
		public static void Log( string message, FentanorLogType flag, LogLevel logLevel )
		{
			if( _logFile == null )
			{
				// The first open overwrites the file; once Dispose has run, _append makes reopens
				// add to it.
				_logFile = new StreamWriter( "FentanorLog.txt", _append );
			}
			
			// && binds before ||, so a message passes if its flag bit is in debugLevel and its
			// level bit is in priorityLevel, or if it is an error, an exception or CUSTOM. With
			// the default debugLevel of 0, only those three pass.
			if( (((uint) flag) & _debugLevel) != 0 && (((uint) logLevel) & _priorityLevel) != 0 || logLevel == LogLevel.EXCEPTION || logLevel == LogLevel.ERROR || flag == FentanorLogType.CUSTOM )
			{
				DateTime now = DateTime.Now;
				string messageLog = string.Format("{0} {1} {3} : {2}", now, logLevel, message, flag); 
				
				if( logLevel == LogLevel.LOG )
				{
					// hideConsole silences only non-CUSTOM LOG and WARNING messages, since ERROR
					// always passes this test.
					if( !_hideConsole || logLevel == LogLevel.EXCEPTION || logLevel == LogLevel.ERROR || flag == FentanorLogType.CUSTOM )
						UnityEngine.Debug.Log( messageLog );
					
					// The file gets the line unless hideLog is set on a mobile platform.
					if( !_hideLog || !UnityEngine.Application.isMobilePlatform )
						_logFile.WriteLine( messageLog );
				}
				else if( logLevel == LogLevel.WARNING )
				{
					if( !_hideConsole || logLevel == LogLevel.EXCEPTION || logLevel == LogLevel.ERROR || flag == FentanorLogType.CUSTOM )
						UnityEngine.Debug.LogWarning( messageLog );
					
					if( !_hideLog || !UnityEngine.Application.isMobilePlatform )
						_logFile.WriteLine( messageLog );
				}
				else if( logLevel == LogLevel.ERROR )
				{
					if( !_hideConsole || logLevel == LogLevel.EXCEPTION || logLevel == LogLevel.ERROR || flag == FentanorLogType.CUSTOM )
						UnityEngine.Debug.LogError( messageLog );
					
					if( !_hideLog || !UnityEngine.Application.isMobilePlatform )
						_logFile.WriteLine( messageLog );
				}
				else if( logLevel == LogLevel.EXCEPTION )
				{	
					if( !_hideLog || !UnityEngine.Application.isMobilePlatform )
						_logFile.WriteLine( messageLog );
					// The line is written first; the throw then leaves Log before the counter and
					// the dispose check.
					throw new UnityEngine.UnityException( messageLog );
				}

				_numLine++;
			}
			
			// Past 200 counted messages, every call flushes the file.
			if( _numLine > 200 )
			{
				if( _logFile != null )
					_logFile.Flush();
			}
			
			if( _dispose )
				Dispose();
		}
		
		/// <summary>
		/// Disposes log file.
		/// </summary>
		internal static void Dispose()
		{
			_dispose = true;
			_append = true;
			
			if( _logFile != null )
			{
				_logFile.Flush();
				_logFile.Close();
				_logFile.Dispose();
				_logFile = null;
			}
		}
		#endregion Implementation

		private static uint _debugLevel		= 0;
		private static uint _priorityLevel	= ALL;
		
		private static StreamWriter _logFile= null;
		private static bool _dispose 		= false;
		
		private static bool _hideConsole	= true;
		private static bool _hideLog		= true;
		
        private static int	_numLine		= 0;
		private static bool _append			= false;
	}
}
