/*
 * Serializable record pairing an achievement identifier with its integer progress.
 */
using System;
using UnityEngine;

namespace Stories
{
    [Serializable]
    public class AchievementGameStateData
    {
        public string achievementID;
        public int progress;
    }
}
