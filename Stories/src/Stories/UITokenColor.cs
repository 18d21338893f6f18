/*
 * Repeats TokenColor's three members with the same values, adding GREY as 3.
 */
namespace Stories
{
    public enum UITokenColor
    {
        RED,
        GREEN,
        BLUE,
        GREY,
    }
}
