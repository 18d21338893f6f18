/*
 * Defines the result of an exec command and a static SDK facade. Every QUASUSDK method has an
 * empty body or returns a fixed value: IsInitialized is false and AddEvent returns
 * AnalyticsEvent.NullEvent, so calls through it have no effect here.
 */
using UnityEngine;

namespace peltavik
{
    public struct ExecCommandResult
    {
        public string Response;
        public string ErrorMessage;
        public int ErrorCode;

        /// <summary>
        /// A zero code puts the message in Response and any other code puts it in ErrorMessage,
        /// e.g. (-13, "bad") gives an empty Response and ErrorMessage "bad".
        /// </summary>
        public ExecCommandResult(int ErrorCode, string Message = "")
        {
            this.ErrorCode = ErrorCode;
            if (ErrorCode == 0)
            {
                Response = Message;
                ErrorMessage = string.Empty;
            }
            else
            {
                Response = string.Empty;
                ErrorMessage = Message;
            }
        }

        /// <summary>
        /// Each read builds a new value; Success carries code 0 and the message "Success".
        /// </summary>
        public static ExecCommandResult Success {get {return new ExecCommandResult(0, "Success");}}
        /// <summary>
        /// The failure presets carry no message, so their ErrorMessage is empty.
        /// </summary>
        public static ExecCommandResult NotSupported {get {return new ExecCommandResult(-12);}}
        public static ExecCommandResult WrongParameters {get {return new ExecCommandResult(-13);}}
    }

    public static class QUASUSDK
    {
        public static string VERSION = "2.3.0"; //this is the plugin SDK Version

        public static void Initialize(string GameName, string GameRevision) { }
        public static void RegisterExecCommandListener(ExecCommandCallback Callback) { }
        public static void UnregisterExecCommandListener(ExecCommandCallback Callback) { }
        public static void RegisterGetScreenInfoListener(GetScreenInfoCallback Callback) { }
        public static void UnregisterGetScreenInfoListener(GetScreenInfoCallback Callback) { }
        public static void AddLog(LogLevel Level, string Message) { }
        public static void AddLogFormat(LogLevel Level, string Format, params object[] args) { }
        public static void RegisterGetPlayerProfileListener(GetPlayerProfileCallback Callback) { }
        public static void UnregisterGetPlayerProfileListener(GetPlayerProfileCallback Callback) { }
        //ANALYTICS
        public static AnalyticsEvent AddEvent(string EventName) { return AnalyticsEvent.NullEvent; }
        public static void AddAppEvent(AppEventType Type, int Id, string Desc, int Time) { }
        public static void AddAppEvent(AppEventType Type, int Id, string Desc) { }
        public static bool IsInitialized { get { return false; } }
        public static void SetAndroidScreenshotType(ScreenshotType Type) { }
    }
}
