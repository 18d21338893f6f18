/*
 * Tutorial panel layouts; Standard is 0, so it is the default.
 */
namespace Stories
{
    public enum TutorialPanelType
    {
        Standard,
        NoCoverGenre,
        CoverGenre,
        SkipAndPlay
    }
}
