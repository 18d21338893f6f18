using System;
namespace GarraVel
{
    /// <summary>
    /// Represents error when transition is missing.
    /// </summary>
    public class MissingTransitionException : Exception
    {
        /// <summary>
        /// The message takes the form "Missing transition 'name'."
        /// </summary>
        public MissingTransitionException(string transitionName) : base(
            string.Format("Missing transition '{0}'.", transitionName))
        {
        }
    }
}
