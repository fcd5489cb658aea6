using System;
using UnityEngine;
using MELROREN.Webservice;
using IXBERO.Localization;

namespace MELROREN {
    /// <summary>
    /// This MonoBehaviourSingleton will send all exceptions (errors, asserts, and exceptions) to the server.
    /// You can set which reportTypes are send to the server in the Unity inspector of this MonoBehaviour's gameObject
    ///
    /// If the application crashes it schedules a local notification and quits.
    /// </summary>
    public sealed class ExceptionReporter : MonoBehaviourSingleton<ExceptionReporter> {
        #region serialized inspector values
        public bool reportInEditorMode = false;

        // You can decide to report certain types
        public LogType[] reportTypes = new LogType[] { LogType.Assert, LogType.Error, LogType.Exception };

        /// <summary>
        /// These logTypes are handled as if the application crashed
        /// </summary>
        public LogType[] crashTypes = new LogType[] { LogType.Exception };
        public string crashNotificationKey = "notification.crashed";
        #endregion

        #region Unity events
        protected override void Awake() {
            base.Awake();
            Application.logMessageReceived += HandleLog;
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            Application.logMessageReceived -= HandleLog;
        }
        #endregion

        #region log handling
        private void HandleLog(string logString, string stackTrace, LogType type) {
            // When crashed, remove handling
            bool isCrashing = Array.IndexOf(crashTypes, type) != -1;
            if (isCrashing) {
                Application.logMessageReceived -= HandleLog;
            }

            // Report this exception
            bool shouldHandle = Array.IndexOf(reportTypes, type) != -1;
            if (shouldHandle) {
                if (type != LogType.Exception) {
                    // Also 'Assert' and 'Error' should have a stacktrace
                    stackTrace = Environment.StackTrace;
                }

                WebClient.Instance.SendCrashReport(logString, stackTrace, isCrashing, isCrashing ? NotifyAndExit : (Action<Webservice.WWWResult>) null); 
            }
            else if (isCrashing) {
                NotifyAndExit(null);
            }
        }
        #endregion

        private void NotifyAndExit(Webservice.WWWResult www) {
            IXBERO.Native2.NativeBindings.Instance.ScheduleLocalNotification(
                1, // ID
                Localization.Key("notification.crashed").Translate(), // notificationTitle
                String.Empty, // notificationSubtitle
                true, // notificationSound
                false, // wakeDevice
                0 // vibrations
                );
            Application.Quit();
        }
    }
}
