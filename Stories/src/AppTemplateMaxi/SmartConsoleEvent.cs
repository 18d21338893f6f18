/*
 * Named events for the debug console. SmartConsoleManager registers a handler for each of the
 * three names, which show, hide or toggle the console.
 */
using GarraVel;

namespace AppTemplateMaxi
{
    public class SmartConsoleEvent : Event
    {
        public const string SHOW_CONSOLE = "SHOW_CONSOLE";
        public const string HIDE_CONSOLE = "HIDE_CONSOLE";
        public const string TOGGLE_CONSOLE = "TOGGLE_CONSOLE";

        public SmartConsoleEvent(string name, bool cancelable = false, bool dontLog = false) : base(name, cancelable,
            dontLog)
        {
        }
    }
}
