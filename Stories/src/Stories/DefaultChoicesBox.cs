/*
 * Declares an empty class in the Stories namespace with no members.
 */
namespace Stories
{
    public class DefaultChoicesBox
    {
    }
}
