// Stand-in for the DOTween tween engine (DG.Tweening): Tween/Tweener/TweenParams and the hidden runner that
// advances every live tween by Time.deltaTime on the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A timed value change. Starts on the first frame after creation (start values are read then),
    /// runs for its duration per loop, eases, and fires OnComplete at the end (then is killed).
    /// </summary>
    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal Ease ease = Ease.Linear;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;
        internal bool autoKill = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool isKilled;
        internal bool started;
        /// <summary>Incremental tweens (axis-add rotations) re-read their start at each loop.</summary>
        internal bool incremental;
        internal float position;
        internal int completedLoops;
        internal Action startup;
        internal Action<float> setter;

        /// <summary>Elapsed time over all loops; setting it moves the tween there at once.</summary>
        public float fullPosition
        {
            get { return completedLoops * duration + position; }
            set { Goto(value); }
        }

        internal float TotalDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * Math.Max(loops, 1); }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                default:
                    return t;
            }
        }

        void Start()
        {
            started = true;
            if (startup != null) startup();
        }

        void Apply(float t)
        {
            if (setter != null) setter(Evaluate(ease, t));
        }

        internal void Update(float deltaTime)
        {
            if (isKilled || !isPlaying || isComplete) return;
            if (!started) Start();
            position += deltaTime;
            if (duration <= 0f)
            {
                Finish();
                return;
            }
            while (position >= duration)
            {
                if (loops >= 0 && completedLoops + 1 >= Math.Max(loops, 1))
                {
                    Finish();
                    return;
                }
                Apply(1f);
                completedLoops++;
                position -= duration;
                if (incremental && startup != null) startup();
            }
            Apply(position / duration);
        }

        internal void Goto(float to)
        {
            if (isKilled) return;
            if (!started) Start();
            to = Math.Max(0f, Math.Min(to, TotalDuration));
            if (duration <= 0f || to >= TotalDuration)
            {
                if (!isComplete) Finish();
                return;
            }
            isComplete = false;
            completedLoops = (int)(to / duration);
            position = to - completedLoops * duration;
            Apply(position / duration);
        }

        void Finish()
        {
            completedLoops = Math.Max(loops, 1) - 1;
            position = duration;
            Apply(1f);
            isComplete = true;
            isPlaying = false;
            if (onComplete != null)
            {
                try { onComplete(); }
                catch (Exception e) { Debug.LogError("DOTween OnComplete callback failed: " + e); }
            }
            if (autoKill) isKilled = true;
        }
    }

    /// <summary>A tween that changes one value of a target.</summary>
    public class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            TweenRunner.Add(this);
        }
    }

    /// <summary>Settings that can be applied to several tweens with SetAs.</summary>
    public class TweenParams
    {
        internal Ease? ease;

        public TweenParams SetEase(Ease ease, float? overshootOrAmplitude = null, float? period = null)
        {
            this.ease = ease;
            return this;
        }
    }

    /// <summary>Keeps the live tweens and advances them from a hidden component's Update.</summary>
    internal static class TweenRunner
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static Core.DOTweenComponent host;

        internal static void Add(Tween tween)
        {
            if (host == null)
            {
                // A fresh engine (first use or after its objects were all destroyed): old tweens died with it.
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                host = go.AddComponent<Core.DOTweenComponent>();
            }
            tweens.Add(tween);
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in tweens.ToArray())
            {
                // Like the real engine's safe mode: a tween whose target was destroyed is killed.
                if (!tween.isKilled && (object)tween.target != null && tween.target == null) tween.isKilled = true;
                tween.Update(deltaTime);
            }
            tweens.RemoveAll(t => t.isKilled);
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>The hidden component that drives the tweens each frame.</summary>
    internal class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            TweenRunner.Update(Time.deltaTime);
        }
    }
}
