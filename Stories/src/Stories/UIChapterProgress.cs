/*
 * Drives a slider that shows how far the reader is through the current chapter, computed as one
 * minus the ratio of nodes still to go over the chapter's total. Nothing is tracked until an
 * INIT_CHAPTER_PROGRESS event reads the total and the starting node and subscribes to game-state
 * updates, which can only lower the remaining count. Update then eases the slider toward that
 * target. A HIDE_UI_TOGGLE event slides the bar in or out with a position tween.
 */
using AppTemplateMaxi;
using DG.Tweening;
using GarraVel;
using UnityEngine;
using UnityEngine.UI;
using Event = GarraVel.Event;

namespace Stories
{
    public class UIChapterProgress : MonoBehaviour
    {
        public ComponentsProvider componentsProvider;
        public Slider slider;

        [SerializeField] private TweenPosition positionTween;

        protected IEventDispatcher eventDispatcher;
        protected StoriesTraverser storiesTraverser;
        protected GameStateDataSynchronizer dataSynchronzier;

        protected bool inited;

        protected float totalNodes;
        /// <summary>
        /// Smallest remaining-node count seen so far in this chapter, so the target progress never
        /// moves backward.
        /// </summary>
        protected float nodesToEnd;
        protected float currentProgress;
        /// <summary>
        /// Value currently shown on the slider; Update moves it toward currentProgress.
        /// </summary>
        protected float displayProgress;
        [Tooltip("How much of the bar is filled in 1 sec")]
        public float sliderAnimationSpeed = 0.33f;

        private void Awake()
        {
            eventDispatcher = componentsProvider.components.TryGet<IEventDispatcher>();
            eventDispatcher.Register("INIT_CHAPTER_PROGRESS", OnInitChapterProgress);
            eventDispatcher.Register("HIDE_UI_TOGGLE", OnHideUIToggle);
        }

        private void OnNewNode()
        {
            // A node that reports zero nodes until the end leaves progress unchanged.
            if (storiesTraverser.currentNode.nodesUntilEnd == 0)
                return;

            // Min keeps the count from rising on a node farther from the end. Example: with a
            // total of 20 and 8 left, a node reporting 12 keeps 8, so progress stays 1 - 8/20 =
            // 0.6.
            nodesToEnd = System.Math.Min(nodesToEnd, storiesTraverser.currentNode.nodesUntilEnd);

            currentProgress = 1 - nodesToEnd / totalNodes;
        }

        private void OnHideUIToggle(Event obj)
        {
            var evt = obj as HideUIEvent;
            positionTween.inDuration = evt.hideSpeed;
            positionTween.outDuration = evt.hideSpeed;

            // Hiding enabled plays the tween in, and any out playback still running is finished
            // first so StartIn begins from a settled state. The else branch mirrors this in the
            // other direction.
            if (evt.hideUIEnabled)
            {
                if (positionTween.isPlaying && (positionTween.currentState == TweenBase.TweenState.OUT))
                {
                    positionTween.FastForwardOut(false);
                }

                positionTween.StartIn();
            }
            else
            {
                if (positionTween.isPlaying && (positionTween.currentState == TweenBase.TweenState.IN))
                {
                    positionTween.FastForwardIn(false);
                }

                positionTween.StartOut();
            }
        }

        private void OnInitChapterProgress(Event obj)
        {
            storiesTraverser = componentsProvider.components.TryGet<StoriesTraverser>();
            dataSynchronzier = componentsProvider.components.TryGet<GameStateDataSynchronizer>();
            storiesTraverser.onGameStateUpdated += OnNewNode;

            totalNodes = storiesTraverser.bookData.GetCurrentChapter().nodesUntilEnd;
            // With no saved node the count starts at the total, giving progress 0. Otherwise it
            // resumes from the saved node, so a total of 40 with 10 left gives 0.75.
            nodesToEnd = !string.IsNullOrEmpty(dataSynchronzier.currentChapter.currentNode) ?
                (storiesTraverser.bookData.objects[dataSynchronzier.currentChapter.currentNode] as ArticyFlowObject).nodesUntilEnd : totalNodes;

            currentProgress = 1 - nodesToEnd / totalNodes;
            inited = true;
        }

        private void Update()
        {
            // The slider only moves forward. A lower target leaves it where it is.
            if (currentProgress > displayProgress)
            {
                // At speed 0.33 and 60 frames per second each frame adds about 0.0055, so an empty
                // bar fills in about three seconds. Min stops it exactly at the target.
                displayProgress = Mathf.Min(currentProgress, displayProgress + Time.deltaTime * sliderAnimationSpeed);
                slider.value = displayProgress;
            }
        }

        private void OnDestroy()
        {
            eventDispatcher.Unregister("INIT_CHAPTER_PROGRESS", OnInitChapterProgress);
            eventDispatcher.Unregister("HIDE_UI_TOGGLE", OnHideUIToggle);
        }
    }
}
