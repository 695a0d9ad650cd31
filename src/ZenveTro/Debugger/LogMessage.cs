/*
 * Plain record of one captured log entry: a sequence id, capture time, message text, stack trace
 * and severity, all set once by the constructor.
 */
using System;
using UnityEngine;

namespace ZenveTro.Debugger
{
    public class LogMessage
    {
        public int messageId;
        public DateTime timestamp;
        public string logMessage;
        public string stackTrace;
        public LogType logType;

        public LogMessage(int id, DateTime time, string message, string stack, LogType type)
        {
            messageId = id;
            timestamp = time;
            logMessage = message;
            stackTrace = stack;
            logType = type;
        }
    }
}
