/*
 * Base type for an achievement that accumulates progress toward its config's target. Subclasses
 * feed increments to UpdateProgress, which either reports the new total through onProgress or,
 * once the target is reached, calls Finish to raise onCompleted and then Clean. Clearing
 * allowProgressUpdate silences both paths.
 */
using System;
using GarraVel;
using UnityEngine;

namespace Stories
{
    public abstract class BasicAchievement
    {
        public readonly GameConfigAchievementDefinition config;
        public Action<BasicAchievement> onCompleted;
        public Action<BasicAchievement, int> onProgress;
        public bool isIncremental;

        protected int progress;
        protected bool isInCutscene;

        protected IEventDispatcher eventDispatcher;
        protected bool allowProgressUpdate = true;

        public BasicAchievement(GameConfigAchievementDefinition config, IEventDispatcher eventDispatcher)
        {
            this.config = config;
            this.eventDispatcher = eventDispatcher;
            // A target above 1 marks it step-based; a target of 1 or less is a single unlock.
            if (config.value > 1f)
                isIncremental = true;
        }

        public int CurrentProgress { get { return progress; } }

        protected virtual void UpdateProgress(int value)
        {
            if (!allowProgressUpdate)
                return;

            progress += value;
            // Target 5, progress 3, UpdateProgress(2): the total of 5 meets the target, so Finish
            // runs and onProgress is skipped for that step.
            if (IsCompleted())
                Finish();
            else
            {
                if (onProgress != null)
                    onProgress(this, progress);
            }
        }

        public virtual void InitProgress(int value)
        {
            // Sets the total outright, without checking completion or raising any callback.
            progress = value;
        }

        protected virtual bool IsCompleted()
        {
            return progress >= config.value;
        }

        protected virtual void Finish()
        {
            if (!allowProgressUpdate)
                return;

            if (onCompleted != null)
                onCompleted(this);

            Clean();
        }

        public virtual void Clean()
        {
        }
    }
}
