/*
 * Declares an empty Character class with no fields or behavior.
 */
namespace Stories
{
	public class Character
	{
	}
}
