using System.Collections.Generic;
using UnityEngine;

namespace MELROREN {
    /// <summary>
    /// Static fan-out logger. Every call goes to each registered ILogger. It also goes to the Unity
    /// console, but only when LogToUnityEnabled is set and either AlwaysLogToUnity is set or no
    /// logger is registered. Both flags start false, so nothing reaches the console until it is
    /// enabled.
    /// </summary>
    public class Logger {

		private static bool _logToUnity = false;
		private static bool _alwaysLogToUnity = false;

		/// <summary>
		/// Duplicates are allowed, so a logger registered twice receives every message twice.
		/// </summary>
		private static List<ILogger> _registeredLoggers = new List<ILogger>();

		public static bool LogToUnityEnabled {
			get { return _logToUnity; }
			set { _logToUnity = value; }
		}

		/// <summary>
		/// When true, logs will be output to the debug console no matter if there are other loggers registered or not.
		/// </summary>
		/// <value><c>true</c> if debug logs will be output alongside the registered loggers; otherwise, <c>false</c> and
		/// logs will only be output if no logger is registered.</value>
		public static bool AlwaysLogToUnity {
			get { return _alwaysLogToUnity; }
			set { _alwaysLogToUnity = value; }
		}

		#region Public methods

        /// <summary>
        /// Registers the ILogger to be used when logging.
        /// </summary>
        /// <param name="logger">Logger.</param>
        public static void RegisterLogger(ILogger logger) {
            _registeredLoggers.Add(logger);
        }

        /// <summary>
        /// Unregisters the ILogger to no longer be used when logging.
        /// </summary>
        /// <param name="logger">Logger.</param>
        public static void UnregisterLogger(ILogger logger) {
            for(int i = 0; i < _registeredLoggers.Count; i++) {
                if(_registeredLoggers[i] == logger) {
                    // Stepping i back re-checks the index that the next element moved into. Every
                    // occurrence is removed, and a logger that was never registered is ignored.
                    _registeredLoggers.RemoveAt(i--);
                }
            }
        }

		/// <summary>
		/// Log an Info level message
		/// </summary>
		/// <param name="message">The message to log</param>
		/// <param name="theObjects">Optional params</param>
		public static void Info(string message, params object[] theObjects) {
			// The Unity console gets the formatted string, while registered loggers get the raw
			// template and arguments and format them themselves.
			if(_logToUnity && (_alwaysLogToUnity || _registeredLoggers.Count == 0)) {
				UnityEngine.Debug.Log(FormatForUnity(message, theObjects));
			}

			// Registering or unregistering from inside a logger call changes the list during
			// foreach, which throws InvalidOperationException.
			foreach(var logger in _registeredLoggers) {
				logger.Info(message, theObjects);
			}
		}

		/// <summary>
		/// Log an Info level message
		/// </summary>
		/// <param name="message">The message to log</param>
		public static void Info(object message) {
			if(_logToUnity && (_alwaysLogToUnity || _registeredLoggers.Count == 0)) {
				// The object overloads pass the message to Unity as it is, with no format step.
				UnityEngine.Debug.Log(message);
			}

            foreach(var logger in _registeredLoggers) {
				logger.Info(message);
			}
		}

        /// <summary>
		/// Log a fatal error message
        /// </summary>
        /// <param name="message">The error message</param>
        /// <param name="theObjects">Optional params</param>
        public static void Fatal(string message, params object[] theObjects)
        {
			if(_logToUnity && (_alwaysLogToUnity || _registeredLoggers.Count == 0)) {
				// Fatal and Error both map to Unity's error level, so the console cannot tell them
				// apart.
				UnityEngine.Debug.LogError(FormatForUnity(message, theObjects));
			}

            foreach(var logger in _registeredLoggers)
            {
                logger.Fatal(message, theObjects);
            }
        }

        /// <summary>
		/// Log a fatal error message
        /// </summary>
        /// <param name="message">The error message</param>
        public static void Fatal(object message)
        {
			if(_logToUnity && (_alwaysLogToUnity || _registeredLoggers.Count == 0)) {
				UnityEngine.Debug.LogError(message);
			}

            foreach(var logger in _registeredLoggers)
            {
                logger.Fatal(message);
            }
        }

        /// <summary>
		/// Log a general error message
        /// </summary>
        /// <param name="message">The error message</param>
        /// <param name="theObjects">Optional params</param>
        public static void Error(string message, params object[] theObjects)
        {
			if(_logToUnity && (_alwaysLogToUnity || _registeredLoggers.Count == 0)) {
				UnityEngine.Debug.LogError(FormatForUnity(message, theObjects));
			}

            foreach(var logger in _registeredLoggers)
            {
                logger.Error(message, theObjects);
            }
        }

        /// <summary>
		/// Log a general error message
        /// </summary>
        /// <param name="message">The error message</param>
        public static void Error(object message)
        {
			if(_logToUnity && (_alwaysLogToUnity || _registeredLoggers.Count == 0)) {
				UnityEngine.Debug.LogError(message);
			}

            foreach(var logger in _registeredLoggers)
            {
                logger.Error(message);
            }
        }

        /// <summary>
        /// Log a message to alert the engineer
        /// </summary>
        /// <param name="message">The message</param>
        /// <param name="theObjects">Optional params</param>
        public static void Warning(string message, params object[] theObjects)
        {
			if(_logToUnity && (_alwaysLogToUnity || _registeredLoggers.Count == 0)) {
				UnityEngine.Debug.LogWarning(FormatForUnity(message, theObjects));
			}

            foreach(var logger in _registeredLoggers)
            {
                logger.Warning(message, theObjects);
            }
        }

        /// <summary>
        /// Log a message to alert the engineer
        /// </summary>
        /// <param name="message">The message</param>
        public static void Warning(object message)
        {
			if(_logToUnity && (_alwaysLogToUnity || _registeredLoggers.Count == 0)) {
				UnityEngine.Debug.LogWarning(message);
			}

            foreach(var logger in _registeredLoggers)
            {
                logger.Warning(message);
            }
        }

        /// <summary>
        /// Log a message to the debug level
        /// </summary>
        /// <param name="message">The message</param>
        /// <param name="theObjects">Optional params</param>
        public static void Debug(string message, params object[] theObjects)
        {
			if(_logToUnity && (_alwaysLogToUnity || _registeredLoggers.Count == 0)) {
				// Debug and Trace print at the same Unity level as Info, so the console does not
				// distinguish them.
				UnityEngine.Debug.Log(FormatForUnity(message, theObjects));
			}

            foreach(var logger in _registeredLoggers)
            {
                logger.Debug(message, theObjects);
            }
        }

        /// <summary>
        /// Log a message to the debug level
        /// </summary>
        /// <param name="message">The message</param>
        public static void Debug(object message)
        {
			if(_logToUnity && (_alwaysLogToUnity || _registeredLoggers.Count == 0)) {
				UnityEngine.Debug.Log(message);
			}

            foreach(var logger in _registeredLoggers)
            {
                logger.Debug(message);
            }
        }

        /// <summary>
        /// Log a message to the trace level.
        /// </summary>
        /// <param name="message">The message</param>
        /// <param name="theObjects">Optional params</param>
        public static void Trace(string message, params object[] theObjects)
        {
			if(_logToUnity && (_alwaysLogToUnity || _registeredLoggers.Count == 0)) {
				UnityEngine.Debug.Log(FormatForUnity(message, theObjects));
			}

            foreach(var logger in _registeredLoggers)
            {
                logger.Trace(message, theObjects);
            }
        }

        /// <summary>
        /// Log a message to the trace level.
        /// </summary>
        /// <param name="message">The message</param>
        public static void Trace(object message)
        {
			if(_logToUnity && (_alwaysLogToUnity || _registeredLoggers.Count == 0)) {
				UnityEngine.Debug.Log(message);
			}

            foreach(var logger in _registeredLoggers)
            {
                logger.Trace(message);
            }
        }

        #endregion

        /// <summary>
        /// With no arguments the message is returned untouched, so literal braces in it are not
        /// parsed, and a null message stays null. With arguments, string.Format throws
        /// FormatException on a malformed template or on an index past the end of the arguments.
        /// </summary>
        private static string FormatForUnity(string message, object[] theObjects) {
            if(message == null || theObjects == null || theObjects.Length == 0) {
                return message;
            }
            return string.Format(message, theObjects);
        }

    }

}
