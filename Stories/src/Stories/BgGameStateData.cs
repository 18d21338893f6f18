/*
 * Serializable background state: the current background and part, an effect with its value, and a
 * transition type that defaults to FADE.
 */
using System;
using UnityEngine;

namespace Stories
{
    [Serializable]
    public class BgGameStateData
    {
        public string currentBg;
        public float bgPart;

        public BackgroundEffect backgroundEffect;
        public float bgEffectValue;
        public BackgroundTransitionType backgroundTransitionType = BackgroundTransitionType.FADE;
    }
}
