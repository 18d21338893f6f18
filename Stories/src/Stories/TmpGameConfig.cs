/*
 * Holds a single static timed-choice duration, separate from the TIMED_CHOICE_TIME field in
 * GameConfig.
 */
namespace Stories
{
	public static class TmpGameConfig
	{
		public static readonly int TIMED_CHOICE_TIME = 10;
	}
}
