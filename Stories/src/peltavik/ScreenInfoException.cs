/*
 * Exception carrying a message and an inner exception; only this assembly can construct it.
 */
namespace peltavik
{
    public class ScreenInfoException : System.Exception
    {
        internal ScreenInfoException(string What, System.Exception InnerException) : base(What, InnerException) {}
    }
}
