using System;
using UnityEngine;
using UnityEngine.Events;

namespace peltavik
{
    #region Delegates

    /// <summary>
    /// The profile is handed back through the ref parameter rather than a return value.
    /// </summary>
    public delegate void GetPlayerProfileCallback(ref string OutProfile);

    /// <summary>
    /// The callback writes its outcome into Result through the ref parameter.
    /// </summary>
    public delegate void ExecCommandCallback(string Command, ref ExecCommandResult Result);

    public delegate void GetScreenInfoCallback(ScreenInfo ScreenInfo);
    #endregion

    #region Non-Delegate Types

    /// <summary>
    /// SUCCESS is 0 and most errors are negative. The two screen-info failures caused by game code
    /// are large positive values instead (90041, 90042), so a check of "less than zero" alone will
    /// not catch them. Codes are grouped by feature: -1x for exec commands, -4x for screen info,
    /// -5x for screenshots and -8x for player profile.
    /// </summary>
    public static class ResponseCodes
    {
        /// <summary>
        /// Success - no errors.
        /// </summary>
        public const int SUCCESS = 0;

        /// <summary>
        /// General unknown error.
        /// </summary>
        public const int ERROR_UNKNOWN = -1;

        /// <summary>
        /// Error when a remote command has error in the command state.
        /// </summary>
        public const int ERROR_EXEC_COMMAND_NOT_ENABLED = -10;

        /// <summary>
        /// Error when a remote command has error in the command state.
        /// </summary>
        internal const int ERROR_EXEC_COMMAND_NOT_SUPPORTED = -12;

        /// <summary>
        /// Error when a remote command have error in the command parameters.
        /// </summary>
        public const int ERROR_EXEC_COMMAND_PARAMETERS = -13;

        /// <summary>
        /// Error when asked screen info but screen info is not enabled.
        /// </summary>
        internal const int ERROR_SCREEN_INFO_NOT_ENABLED = -40;

        /// <summary>
        /// Error when remote screen info returned empty or that the game has an error in sending it.
        /// </summary>
        internal const int ERROR_SCREEN_INFO_NOT_COLLECTED = -42;

        /// <summary>
        /// Error when the game scene has custom code that prevents the framework from retrieving screen info.
        /// </summary>
        internal const int ERROR_SCREEN_INFO_FAILED_BY_GAME = 90041;

        /// <summary>
        /// Error when the game scene has custom code that causes an exception.
        /// </summary>
        internal const int ERROR_SCREEN_INFO_ERROR = 90042;

        /// <summary>
        /// Error when the framework failed to collect screenshot.
        /// </summary>
        internal const int ERROR_SCREENSHOT_NOT_COLLECTED = -52;

        /// <summary>
        /// Error when the string does not contain a valid encoded ScreenShotFormat.
        /// </summary>
        internal const int ERROR_SCREENSHOT_BAD_FORMAT = -53;

        /// <summary>
        /// Error when the string does not contain a valid encoded ScreenShotCompression.
        /// </summary>
        internal const int ERROR_SCREENSHOT_BAD_COMPRESSION = -54;

        /// <summary>
        /// Error when the string does not contain a valid encoded float scale value.
        /// </summary>
        internal const int ERROR_SCREENSHOT_BAD_SCALE = -55;

        /// <summary>
        /// Error when asked player profile but is not enabled
        /// </summary>
        internal const int ERROR_PLAYER_PROFILE_NOT_ENABLED = -80;

        /// <summary>
        /// Error when player profile is not retrieved from the game
        /// </summary>
        internal const int ERROR_PLAYER_PROFILE_NOT_COLLECTED = -82;
    }
    #endregion

    #region Enums

    /// <summary>
    /// Values start at 1, so 0 is not a valid event and a default-initialised field holds no
    /// defined member.
    /// </summary>
    public enum AppEventType
    {
        /// <summary>
        /// Application level indicator that the application container has
        /// finished loading the application. In mobile applications, this
        /// would mean that the application has finished loading needed resources
        /// and is ready to be played.
        /// Usually this would be sent once at the application startup.
        /// An exception to this would be as such:
        /// If an application can be suspended over long time, and shut down after the timeout,
        /// then the container should send this event every time it is resumed from suspend,
        /// to simulate the application restart and re-load from start.
        /// This way the framework can perform application specific tasks that would be needed
        /// to be performed whenever the application runtime would start from scratch.
        /// </summary>
        EVENT_LOAD_END = 1,

        /// <summary>
        /// Application level indicator that the play session starts.
        /// Usually this would be the result of the varying ways to start a new play session,
        /// like a Play button, or Restart, or NewGame, ...
        /// Use this in combination with EVENT_STOP to measure session times.
        /// </summary>
        EVENT_START = 2,

        /// <summary>
        /// Application level indicator that the play session has ended.
        /// Use this in combination with EVENT_START to measure session times.
        /// </summary>
        EVENT_STOP = 3,

        /// <summary>
        /// Application level indicator that the player has done something
        /// that is of special significance to the application. Eg. won a level
        /// in a game.
        /// Use this for tracking application specific achievements.
        /// </summary>
        EVENT_CUSTOM = 4,

        /// <summary>
        /// Sent by framework event.
        /// NOT TO BE USED - this is really a framework feature!
        /// </summary>
        EVENT_SDK = 5
    }

    public enum ScreenshotType
    {
        /// <summary>
        /// Uses custom internal framework implementation to capture the screen.
        /// </summary>
        InternalCapture = 0,
        /// <summary>
        /// Uses Unity ScreenCapture.Capture static method.
        /// </summary>
        UnityAPI = 1
    }

    /// <summary>
    /// Severity rises with the value, from 1 for trace to 5 for error, so filtering by a minimum
    /// level can compare the numbers directly. 0 is not a defined level.
    /// </summary>
    public enum LogLevel
    {
        LOGGER_TRACE = 1,
        LOGGER_DEBUG = 2,
        LOGGER_INFO = 3,
        LOGGER_WARN = 4,
        LOGGER_ERROR = 5
    }
    #endregion
}
