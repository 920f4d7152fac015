using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Ownion.Service;
using Prisaro.Event;
using Ownion.Event;

namespace Prisaro.Service
{
    /// <summary>
    /// Buffers log messages and dispatches at most one every 0.5 s, so a burst of logs drains
    /// gradually.
    /// </summary>
    public class DebugLogOnServerService : AbstractService  
    {
        private float _timeToSendLog = 0;
        private Queue<string> _logs = new Queue<string>();
        private float _timeBetweenLogs = 0.5f;
        
        public DebugLogOnServerService() : base()
        {
        }
		
        public override void Start()
        {
            Application.logMessageReceived += SendLog;
        }
		
        public override void Stop() 
        {
            Application.logMessageReceived -= SendLog;
        }
        
        public override void Update()
        {
            if (Time.time > _timeToSendLog && _logs.Count > 0)
            {
                _timeToSendLog = Time.time + _timeBetweenLogs;
                Dispatcher.Dispatch(new MVCEvent<string>(ApplicationEvent.DEBUG_LOG, _logs.Dequeue()));
            }
        }
        
        public void SendLog(string message, string stacktrace, LogType logType)
        {
            // Animator warnings are dropped so they do not fill the upload queue.
            if (message.Contains("Animator has not been initialized."))
            {
                // Avoid Animator exceptions to be send
                // Because Animator Exceptions Doesn't occured when the animator is in root motion update mode
                // @See http://forum.unity3d.com/threads/animator-has-not-been-initialized.115841/
                return;
            }
            
            
            // The real time since startup is prefixed because dispatch can lag behind the log by
            // many seconds.
            message = "(" + Time.realtimeSinceStartup + ") " + message;

            if (logType == LogType.Exception)
                message = "Exception " + message + ".";

            // Stack traces are attached only for errors, asserts, exceptions, and messages tagged
            // [UserModel].
            if (logType == LogType.Error || logType == LogType.Exception || logType == LogType.Assert || message.Contains("[UserModel]"))
                message = message + " STACK " + stacktrace;

            // Newlines are flattened, then backslashes, double quotes and control characters
            // escaped, so each entry stays a single line that can be embedded in a quoted string.
            message = message.Replace("\n", ". ");
            message = message.Replace("\\", "\\\\");
            message = message.Replace("\"", "\\\"");
            message = System.Text.RegularExpressions.Regex.Replace(message, "[\\x00-\\x1f]", c => "\\u" + ((int)c.Value[0]).ToString("x4"));
            
            string log = string.Format("[{0}]   {1}", logType.ToString(), message);
            _logs.Enqueue(log);
        }
    }
}
