/*
 * Lists the moods a character can be given, numbered implicitly from NORMAL = 0, so an unset Mood
 * is NORMAL rather than UNDEFINED.
 */
namespace Stories
{
    public enum Mood
    {
        NORMAL,
        ANGRY,
        ANNOYED,
        BITCHFACE,
        COMA,
        CONCERED,
        CONFIDENT,
        DISTRAUGHT,
        EXTRA_ANGRY,
        EXTRA_ANNOYED,
        EXTRA_CONCERED,
        EXTRA_DISTRAUGHT,
        EXTRA_SAD,
        HAPPY,
        SAD,
        SURPRISED,
        THOUGHTFUL,
        SHY,
        EXTRA_SHY,
        ANXIOUS,
        DRUNK,
        SMIRK,
        SMILING,
        EXTRA_HAPPY,
        NORMAL_FRONT,

        /// <summary>
        /// UNDEFINED is 25, and any member added above it shifts its value.
        /// </summary>
        UNDEFINED
    }
}
