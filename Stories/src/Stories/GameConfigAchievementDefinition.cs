/*
 * Describes one achievement from config. GetAchievementType maps the type string to the enum by
 * exact, case-sensitive name and returns UNDIFINED for any name the enum does not define.
 */
using System;

namespace Stories
{
    
[Serializable]
public class GameConfigAchievementDefinition
{
    public string achievementID;
    public string achievementType;
    public string achievementGoogleID;
    public string achievementAppleID;
    public float value;
    
    public AchievementType GetAchievementType()
    {
        return Enum.IsDefined(typeof(AchievementType), achievementType) ? (AchievementType) Enum.Parse(typeof(AchievementType), achievementType) : AchievementType.UNDIFINED;
    }
}
	
}
