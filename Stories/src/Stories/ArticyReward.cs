/*
 * One reward from a dialog node: its type, name and amount.
 */
namespace Stories
{
    public class ArticyReward
    {
        public RewardType rewardType;
        public string rewardName;
        public int rewardAmount;
    }
}
