/*
 * Shows one full-width cover per active book in a horizontal scroll view and snaps the scroll to a
 * whole cover after a drag or on request. Initalize must run first. It creates one cover per book,
 * sized to the viewport width and named after the book's bigCoverId, and that name is later used
 * to match covers to books. OnDragStart records where the container was. OnDragEnd compares that
 * with where it ended, picks the next cover in the drag direction, stops the scroll and dispatches
 * BOOK_FOCUSED with the bookId. SnapTo tweens the container to a chosen book, and Clean destroys
 * the covers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppTemplateMaxi;
using GarraVel;
using GarraVel.AssetBundles;
using UnityEngine;
using UnityEngine.UI;

namespace Stories.BookViewer
{
    public class UIBigCoverContainer : MonoBehaviour
    {
        public ComponentsProvider componentsProvider;
        [Header("Book Big Covers")]
        public List<Sprite> bookSprites;

        [Header("Cover Scroll View Elements")]
        public UIBookViewerCoverElement coverElement;
        public RectTransform coverElementContainer;
        public RectTransform viewPortRectTransform;
        public ScrollRect scrollRect;
        public TweenPosition tweenPosition;

        protected IEventDispatcher eventDispatcher;

        protected ImageLoader imageLoader;
        protected IAssetBundleManager assetBundleManager;
        protected UIBookViewerBookCoverLayout bookLayout;

        /// <summary>
        /// Kept so OnDragEnd can map the chosen cover's name back to its book definition.
        /// </summary>
        protected List<GameConfigBookDefinition> activeBooks;
        protected List<UIBookViewerCoverElement> coverObjects;
        /// <summary>
        /// Distance the container had been scrolled when the drag began, as a positive x offset;
        /// OnDragEnd uses it to tell a forward drag from a backward one.
        /// </summary>
        protected float startingContainerPosition;
        /// <summary>
        /// The cover last snapped to or focused; OnDragEnd skips it so a drag always moves to a
        /// different cover when one qualifies.
        /// </summary>
        protected UIBookViewerCoverElement currentCover;

        public void Initalize(GameConfig gameConfig, List<GameConfigBookDefinition> activeBooks, UIBookViewerBookCoverLayout layout)
        {
            imageLoader = this.componentsProvider.components.Get<ImageLoader>();
            assetBundleManager = this.componentsProvider.components.TryGet<IAssetBundleManager>();
            bookLayout = layout;
            eventDispatcher = this.componentsProvider.components.TryGet<IEventDispatcher>();
            // Covers from an earlier call are not removed here, so Clean should run before
            // initializing again.
            coverObjects = new List<UIBookViewerCoverElement>();

            this.activeBooks = activeBooks;
            foreach (var activeBook in activeBooks)
            {
                InitializeCoverObject(activeBook.bigCoverId);
            }
        }

        void InitializeCoverObject(string bookCoverID)
        {
            UIBookViewerCoverElement coverObject = GameObject.Instantiate<UIBookViewerCoverElement>(coverElement, coverElementContainer);
            RectTransform coverElementTransform = coverObject.GetComponent<RectTransform>();

            // Each cover is as wide as the viewport, so one cover fills the visible area once
            // snapped.
            coverElementTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, viewPortRectTransform.rect.width);
            // The name doubles as the key that OnDragEnd and SnapTo use to find this cover.
            coverObject.name = bookCoverID;

            // Takes the first sprite whose name contains the id; when none matches, SetCover
            // receives null.
            Sprite spriteToSet = bookSprites.Find((Sprite s) => s.name.Contains(bookCoverID));
            coverObject.SetCover(spriteToSet);

            coverObjects.Add(coverObject);
        }

        public void OnDragStart()
        {
            // Stops any running snap tween so it does not fight the user's drag.
            if (tweenPosition.isPlaying)
                tweenPosition.Stop();
            startingContainerPosition = Mathf.Abs(coverElementContainer.localPosition.x);
        }

        public void OnDragEnd()
        {
            UIBookViewerCoverElement closest = null;
            float closestDistance = float.MaxValue;

            // The container moves left as the user scrolls forward, so the offset is negated to
            // get a positive scroll distance.
            float currentPosition = -coverElementContainer.localPosition.x;

            float diffPosition = currentPosition - startingContainerPosition;

            //this finds the closest snap position
            foreach (var cover in coverObjects)
            {
                float elementWidth = cover.GetComponent<RectTransform>().rect.width;
                float coverElementPosition = Mathf.Abs(cover.transform.localPosition.x);
                // The cover's x minus half its width is its left edge, assuming a centred pivot.
                // For example, width 400 with covers at x 200, 600 and 1000 gives left edges at 0,
                // 400 and 800. After dragging from 0 to a container x of -150, the scroll is 150,
                // so the gaps are 150, 250 and 650.
                float positionDifferenceOnX = Mathf.Abs((coverElementPosition - elementWidth / 2) - currentPosition);

                // On a forward drag, only covers whose centre lies more than half a width beyond
                // the start count. In the example that is the covers at 600 and 1000, and the
                // nearest is the one at 600 with a gap of 250.
                if (diffPosition > 0)
                {
                    if (coverElementPosition > startingContainerPosition + elementWidth / 2)
                    {
                        if (positionDifferenceOnX < closestDistance)
                        {
                            if (currentCover != cover)
                            {
                                closestDistance = positionDifferenceOnX;
                                closest = cover;
                            }
                        }
                    }
                }
                else
                {
                    // On a backward drag or no movement, only covers before the start position
                    // plus half a width count.
                    if ((diffPosition <= 0) && (coverElementPosition < startingContainerPosition + elementWidth / 2))
                    {
                        if (positionDifferenceOnX < closestDistance)
                        {
                            if (currentCover != cover)
                            {
                                closestDistance = positionDifferenceOnX;
                                closest = cover;
                            }
                        }
                    }
                }
            }

            //if it didn't find the closest, by default snap to the last or first cover
            if (closest == null)
            {
                // The fallback needs at least one cover, since First and Last throw on an empty
                // list.
                if (diffPosition > 0)
                    closest = coverObjects.Last();
                else
                    closest = coverObjects.First();
            }

            if (closest != null)
            {
                // Cover objects are named after bigCoverId, so the book is found by that id.
                GameConfigBookDefinition book = activeBooks.Find((GameConfigBookDefinition def) => def.bigCoverId == closest.name);


                //this stops the scroll view neither forward or backward
                scrollRect.velocity = Vector2.zero;

                if (book != null)
                    eventDispatcher.Dispatch<NavigationEvents>(new NavigationEvents("BOOK_FOCUSED", book.bookId));
            }

            currentCover = closest;
        }

        /// <summary>
        /// Tweens the container so the given book's cover sits at the viewport's left edge; throws
        /// if no cover is named after its bigCoverId.
        /// </summary>
        public void SnapTo(GameConfigBookDefinition currentBook)
        {
            UIBookViewerCoverElement snapTo = coverObjects.Find((UIBookViewerCoverElement cover) => cover.name == currentBook.bigCoverId);
            currentCover = snapTo;

            RectTransform snapToRectTransform = snapTo.GetComponent<RectTransform>();
            // Forces a layout pass so the cover and container positions read below are current,
            // including covers created this frame.
            Canvas.ForceUpdateCanvases();
            // Both points are taken into scroll-view space, and rect.x, the cover's left-edge
            // offset from its pivot, is subtracted so the cover's left edge lands at the origin.
            // For example, with the container at 0, a cover at 600 and rect.x of -200, the result
            // is 0 - 600 + 200 = -400.
            Vector2 snapToPosition =
                    (Vector2)scrollRect.transform.InverseTransformPoint(coverElementContainer.position)
                    - (Vector2)scrollRect.transform.InverseTransformPoint(snapToRectTransform.position)
                    - new Vector2(snapToRectTransform.rect.x, 0);

            if (tweenPosition.isPlaying)
                tweenPosition.Stop();
            tweenPosition.startPosition = coverElementContainer.localPosition;
            tweenPosition.endPosition = snapToPosition;
            // The tween runs from wherever the container currently sits, so a snap after a drag
            // animates from the released position.
            tweenPosition.StartIn();
        }

        public void Clean()
        {
            if (coverObjects != null)
            {
                foreach (var cover in coverObjects)
                {
                    GameObject.Destroy(cover.gameObject);
                }
                // Setting the list to null makes a second Clean a no-op, but drag handling and
                // SnapTo then need Initalize to run again.
                coverObjects = null;
            }
        }
    }
}
