/*
 * Records every Unity log message into a shared list and, for errors and exceptions, notifies
 * registered callbacks under a growing cooldown. Start stores the instance and subscribes to
 * Application.logMessageReceived; each message then gets the next id and is appended. The static
 * accessors read through that instance, so Start must run first. A notification is skipped while
 * the cooldown, counted down once per FixedUpdate, is still positive, or when the error repeats
 * the last notified one.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace ZenveTro.Debugger
{
    public class LogTracker : MonoBehaviour
    {
        private static LogTracker _instance;
        private static LogTracker Instance
        {
            get { return _instance; }
        }

        private List<LogMessage> _messages;
        public static List<LogMessage> Messages { get { return Instance._messages; } }

        private int _nextMessageId = 0;

        private bool _isBoundToLogger = false;

        /// <summary>
        /// Receives the new entry, the live full message list and its type; AddSendEmailCallback
        /// can combine several callbacks.
        /// </summary>
        public delegate void SendEmailDelegate(LogMessage logMessage, List<LogMessage> messages, LogType type);
        private static SendEmailDelegate _sendEmailCallback;

        private void Start()
        {
            _instance = this;
            BindLogTracker();
        }

        public static void AddSendEmailCallback(SendEmailDelegate callback)
        {
            _sendEmailCallback += callback;
        }

        private static LogMessage _lastEmailedLog;
        private static int _cooldown = 0;

        private static int _cooldownIncrease = 10;
        private const int FIRST_COOLDOWN_INCREASE = 10;
        private const int FURTHER_COOLDOWN_INCREASE = 100 * 20;
        private const int COOLDOWN_MAX = 100 * 5000;

        private void FixedUpdate()
        {
            _cooldown -= 1;
        }

        public static void AddLogMessage(LogMessage message)
        {
            Instance._messages.Add(message);
        }

        public static void BindLogTracker()
        {
            // The flag keeps the handler from being subscribed twice and keeps the list from being
            // reset on repeat calls.
            if (Instance._isBoundToLogger)
            {
                return;
            }

            Instance._messages = new List<LogMessage>();
            Application.logMessageReceived += Application_logMessageReceived;
            Instance._isBoundToLogger = true;
            Debug.Log("=====LOG TRACKER INITIALIZED=====");
        }

        private static void Application_logMessageReceived(string condition, string stackTrace, LogType type)
        {
            LogMessage curLog = new LogMessage(Instance._nextMessageId++, DateTime.Now, condition, stackTrace, type);
            AddLogMessage(curLog);

            // Log callbacks to run when a log is pushed

            if (_sendEmailCallback != null)
            {
                if (type == LogType.Error || type == LogType.Exception)
                {
                    if (_cooldown <= 0)
                    {
                        bool shouldSendOut = true;
                        if (_lastEmailedLog != null)
                        {
                            // A repeat has the same type and text and an identical stack trace
                            // after its first line. The first line is dropped before comparing,
                            // but a stack with no line break, or one that starts with one, is
                            // compared whole.
                            if (_lastEmailedLog.logType == type
                                && _lastEmailedLog.logMessage == condition)
                            {
                                int pos = stackTrace.IndexOf(Environment.NewLine);

                                string thisStack = pos > 0 ? stackTrace.Substring(pos, stackTrace.Length - pos) : stackTrace;

                                pos = _lastEmailedLog.stackTrace.IndexOf(Environment.NewLine);
                                string lastStack = pos > 0 ? _lastEmailedLog.stackTrace.Substring(pos, _lastEmailedLog.stackTrace.Length - pos) : _lastEmailedLog.stackTrace;

                                if (thisStack == lastStack)
                                {
                                    //We know it's a spam error
                                    shouldSendOut = false;
                                }
                            }
                        }

                        // A suppressed repeat changes neither the cooldown nor the last notified
                        // log.
                        if (shouldSendOut)
                        {
                            // Example: the first notification sets a 10-step cooldown and raises
                            // the next one to 2010, then 4010, and so on, until both stop at
                            // 500000 fixed steps.
                            _cooldown = Mathf.Min(_cooldownIncrease, COOLDOWN_MAX);
                            _cooldownIncrease = Mathf.Min(_cooldownIncrease + FURTHER_COOLDOWN_INCREASE, COOLDOWN_MAX);
                            _lastEmailedLog = curLog;

                            _sendEmailCallback(curLog, Messages, type);
                        }
                    }
                }
            }
        }
    }
}
