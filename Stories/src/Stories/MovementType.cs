/*
 * Lists movement kinds; NONE is 0, so it is the default.
 */
namespace Stories
{
    public enum MovementType { NONE, ENTER, EXIT, ZOOM_IN, ZOOM_OUT }
}
