/*
 * Holds a non-empty tag list and a default priority for one log channel, with Log overloads for
 * plain messages, format strings and exceptions. Every Log method carries
 * Conditional("GF_GAME_LOG"), so calls to it, including the evaluation of their arguments, are
 * removed at compile time unless the calling code defines that symbol. The bodies themselves are
 * empty.
 */
using System;
namespace GarraVel
{
    public sealed class TaggedGameLog
    {
        public TaggedGameLog(params string[] tags) : this(LogPriority.Info, tags)
        {
        }
        /// <summary>
        /// Throws ArgumentNullException for a null array and ArgumentException when no tags are
        /// passed; the shorter constructor supplies LogPriority.Info as the default priority.
        /// </summary>
        public TaggedGameLog(LogPriority defaultPriority, params string[] tags)
        {
            if (tags == null) throw new ArgumentNullException("tags");
            if (tags.Length == 0) throw new ArgumentException("is empty", "tags");
            this.tags = tags;
            this.priority = defaultPriority;
        }

        private string[] tags;
        private LogPriority priority;

        #region log methods

        [System.Diagnostics.Conditional("GF_GAME_LOG")]
        public void Log(LogPriority priority, string messageFormat, object formatArgument1)
        {
        }
        [System.Diagnostics.Conditional("GF_GAME_LOG")]
        public void Log(LogPriority priority, string messageFormat, object formatArgument1, object formatArgument2)
        {
        }
        [System.Diagnostics.Conditional("GF_GAME_LOG")]
        public void Log(LogPriority priority, string messageFormat, object formatArgument1, object formatArgument2, object formatArgument3)
        {
        }
        /// <summary>
        /// Because fixed overloads cover one to three arguments, this params form is chosen only
        /// for four or more format arguments or for an explicit array.
        /// </summary>
        [System.Diagnostics.Conditional("GF_GAME_LOG")]
        public void Log(LogPriority priority, string messageFormat, params object[] formatArguments)
        {
        }
        [System.Diagnostics.Conditional("GF_GAME_LOG")]
        public void Log(LogPriority priority, string message)
        {
        }
        [System.Diagnostics.Conditional("GF_GAME_LOG")]
        public void Log(string messageFormat, object formatArgument1)
        {
        }
        [System.Diagnostics.Conditional("GF_GAME_LOG")]
        public void Log(string messageFormat, object formatArgument1, object formatArgument2)
        {
        }
        [System.Diagnostics.Conditional("GF_GAME_LOG")]
        public void Log(string messageFormat, object formatArgument1, object formatArgument2, object formatArgument3)
        {
        }
        [System.Diagnostics.Conditional("GF_GAME_LOG")]
        public void Log(string messageFormat, params object[] formatArguments)
        {
        }
        [System.Diagnostics.Conditional("GF_GAME_LOG")]
        public void Log(string message)
        {
        }
        [System.Diagnostics.Conditional("GF_GAME_LOG")]
        public void Log(Exception exception)
        {
        }
        #endregion
    }
}
