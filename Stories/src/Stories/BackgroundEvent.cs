/*
 * Defines the event that requests a background change and reports its midpoint and end. It carries
 * every parameter of the change as properties that only this class and its subclasses can set.
 */
using UnityEngine;

using GarraVel;
using System;

namespace Stories
{
    public class BackgroundEvent : GarraVel.Event
    {
        public const string CHANGE_BACKGROUND = "CHANGE_BACKGROUND";
        public const string BACKGROUND_CHANGE_IN_MIDDLE = "BACKGROUND_CHANGE_IN_MIDDLE";
        public const string BACKGROUND_CHANGE_ENDED = "BACKGROUND_CHANGE_ENDED";

        public string bgId { get; protected set; }
        public float bgPart { get; protected set; }
        public bool mainBg { get; protected set; }

        public BackgroundEffect bgEffect {get; protected set;}
        public float bgEffectValue { get; protected set; }

        public BackgroundTransitionType transitionType { get; protected set; }

        public float animationTime { get; protected set; }
        public bool isPanAnimation { get; protected set; }
        public float panPart { get; protected set; }

        /// <summary>
        /// Only name, bgId, bgPart and mainBg are required. The defaults are a fade with the normal
        /// effect, no pan and zero animation time. The base call casts null to
        /// Action&lt;GarraVel.Event&gt; so that the compiler picks the base overload that takes a
        /// callback.
        /// </summary>
        public BackgroundEvent(string name, string bgId, float bgPart, bool mainBg, 
                               BackgroundTransitionType transitionType = BackgroundTransitionType.FADE,
                               BackgroundEffect bgEffect = BackgroundEffect.NORMAL,
                               float bgEffectValue = 0.0f,
                               bool isPanAnimation = false,
                               float panPart = 0.0f, 
                               float animationTime = 0.0f, 
                               bool cancelable = false, 
                               bool dontLog = false) : base(name, (Action<GarraVel.Event>)null, cancelable, dontLog)
        {
            this.bgId = bgId;
            this.bgPart = bgPart;
            this.mainBg = mainBg;
            this.bgEffect = bgEffect;
            this.bgEffectValue = bgEffectValue;
            this.transitionType = transitionType;
            this.animationTime = animationTime;
            this.isPanAnimation = isPanAnimation;
            this.panPart = panPart;
        }
    }
}
