/*
 * Holds three public static string identifiers for achievements; they are mutable fields, not
 * constants.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class GameCenterAchievement
{
    public static string ACHIEVEMENT_ONE = "ACHIEVEMENT_ONE";
    public static string ACHIEVEMENT_SECOND = "ACHIEVEMENT_SECOND";
    public static string ACHIEVEMENT_THIRD = "ACHIEVEMENT_THIRD";
}
