/*
 * Three token colors, RED through BLUE, implicitly numbered 0 to 2.
 */
namespace Stories
{
    public enum TokenColor
    {
        RED,
        GREEN,
        BLUE
    }
}
