/*
 * Lists reward kinds; NONE is 0, so unset fields mean NONE.
 */
namespace Stories {
    public enum RewardType
    {
        NONE,
        CHARACTER_TOKEN,
        STATS
    }
}
