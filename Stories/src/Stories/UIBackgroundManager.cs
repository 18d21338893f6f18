/*
 * Drives the story's backgrounds from CHANGE_BACKGROUND events once Init has wired up the
 * dispatcher, the config and the asset provider. A main background change exits all characters,
 * covers the old background with the chosen transition, swaps in a cached or newly instantiated
 * background in ShowNewBackground, and then uncovers it; an event with the same id only adjusts
 * effect and part. Split backgrounds slide a second panel in or out with splitEffectTween and
 * toggle the split-screen components and mask. The next*, splitBg* and delayed-pan fields hold
 * pending state between these steps, and most paths end by dispatching BACKGROUND_CHANGE_ENDED.
 */
using System.Collections.Generic;
using AppTemplateMaxi;

namespace Stories {
    using debug = UnityEngine.Debug;

    using UnityEngine;
    using DG.Tweening;
    using GarraVel;

    /**
     * 
     * Manage background scene
     */
    public class UIBackgroundManager : MonoBehaviour
    {

        public ComponentsProvider componentsProvider;
        public Transform mainBgContainger; //this is the main background anchor when it's only one background
        public Transform splitBgContainger; //this is the split container the other background
        public Transform mainBgForegroundContainer;

        /// <summary>
        /// Switched together with splitScreenComponents in SetSplitScreenEffect.
        /// </summary>
        public MaskEffect mainBgContainerMask;

        public Transform splitBgForegroundContainer;

        /// <summary>
        /// Used for FADE, BLUR and any type not listed. The dream effect is used only for
        /// DREAM_SEQUENCE.
        /// </summary>
        public UIBackgroundFadeTransition backgroundTransitionEffect;
        public UIBackgroundDreamEffectTransition backgroundDreamTransitionEffect;

        /// <summary>
        /// Slides the split panel. ShowNewSplitBackground reassigns its onComplete each time it is
        /// used.
        /// </summary>
        public TweenPosition splitEffectTween;

        public MonoBehaviour[] splitScreenComponents;

        //background dim effect
        public TweenImageColor mainBgDimEffect;

        /// <summary>
        /// Dims the split background. ApplyEffect sets its end alpha from the effect value.
        /// </summary>
        public TweenImageColor splitBgDimEffect;

        //current background
        public UIBackground currentBackground { get; protected set; }
        public UIBackground currentSplitBackground { get; protected set; }

        protected GameplayLoadedAssetsProvider assetsProvider;
        protected GarraVel.EventDispatcher eventDispatcher;
        protected GameConfig gameConfig;

        /// <summary>
        /// nextBg and the fields after it hold the pending main background until ShowNewBackground,
        /// which may run only after the hide half of the transition completes.
        /// </summary>
        protected UIBackground nextBg;
        protected float nextBgPart;
        protected BackgroundEffect nextBgEffect;
        protected float nextBgEffectValue;
        /// <summary>
        /// Pending split id and part, read later by ShowNewSplitBackground, possibly from
        /// OnCharacterExitComplete.
        /// </summary>
        protected string splitBgId;
        protected float splitBgPart;
        /// <summary>
        /// A pan to delayedPanPart over delayedPanTime, started only after the background is shown.
        /// Main and split paths share these fields.
        /// </summary>
        protected bool isDelayedPanAnimation;
        protected float delayedPanPart;
        protected float delayedPanTime;

        /// <summary>
        /// Chosen on each main change. Its onComplete points first to the hide handler and then to
        /// the show handler.
        /// </summary>
        protected UIBackgroundTransition currentBgTranstion;

        /// <summary>
        /// Instantiated backgrounds keyed by id, so each id is instantiated at most once and later
        /// only reparented.
        /// </summary>
        protected Dictionary<string, UIBackground> backgroundLookupList = new Dictionary<string, UIBackground>();

        public void Init(GameplayLoadedAssetsProvider assetProvider)
        {
            this.assetsProvider = assetProvider;
            this.eventDispatcher = componentsProvider.components.Get<GarraVel.EventDispatcher>();
            this.gameConfig = this.componentsProvider.components.Get<GameConfig>();

            this.eventDispatcher.Register("CHANGE_BACKGROUND", OnChangeBackground);

            this.backgroundTransitionEffect.gameObject.SetActive(false);
            this.backgroundDreamTransitionEffect.gameObject.SetActive(false);

            SetSplitScreenEffect(false);
        }

        private void OnChangeBackground(GarraVel.Event e)
        {
            // Assumes the event is a BackgroundEvent; any other type leaves eve null.
            var eve = e as BackgroundEvent;

            if (eve.mainBg)
            {

                // A different id, or nothing shown yet, triggers a full swap. The same id only
                // updates effect, part and pan.
                if (this.currentBackground == null || currentBackground.id != eve.bgId)
                {
                    //hide characters first
                    eventDispatcher.Dispatch(new CharacterEvent("EXIT_ALL_CHARACTERS"));
                    UIBackground background = this.GetBackgroundAsset(eve.bgId, true);

                    if (background == null)
                    {
                        //ignore background tag if asset is missing
                        eventDispatcher.Dispatch(new BackgroundEvent(
                            "BACKGROUND_CHANGE_ENDED", eve.bgId, eve.isPanAnimation ? eve.panPart : eve.bgPart,
                            eve.mainBg, BackgroundTransitionType.FADE
                        ));
                        return;

                    }

                    // Set explicitly because a cached instance can be fetched for either
                    // container.
                    background.mainBg = true;
                    this.nextBg = background;
                    this.nextBgPart = eve.bgPart;
                    this.nextBgEffect = eve.bgEffect;
                    this.nextBgEffectValue = eve.bgEffectValue;
                    this.nextBg.entryTransition = eve.transitionType;

                    
                    // BLUR currently shares the fade transition with FADE.
                    switch (eve.transitionType)
                    {
                        case BackgroundTransitionType.BLUR:
                            this.currentBgTranstion = backgroundTransitionEffect;
                            break;

                        case BackgroundTransitionType.DREAM_SEQUENCE:
                            this.currentBgTranstion = backgroundDreamTransitionEffect;
                            break;

                        case BackgroundTransitionType.FADE:
                        default:
                            this.currentBgTranstion = backgroundTransitionEffect;
                            break;
                    }
                    

                    // The pan is deferred only when it moves. With bgPart 0 and panPart 1, part 1
                    // is stored and animated after the reveal; with panPart equal to bgPart
                    // nothing is stored.
                    this.isDelayedPanAnimation = false;
                    if (eve.isPanAnimation)
                    {
                        if (this.nextBgPart != eve.panPart)
                        {
                            this.isDelayedPanAnimation = true;
                            this.delayedPanPart = eve.panPart;
                            this.delayedPanTime = eve.animationTime;
                        }
                    }

                    // With a background on screen, the transition's StartIn first covers it and
                    // OnBackgroundHideComplete performs the swap. With none, the swap happens at
                    // once.
                    if (this.currentBackground != null)
                    {
                        //hide the current background first then show the next one
                        this.currentBgTranstion.gameObject.SetActive(true);

                        this.currentBgTranstion.onComplete = OnBackgroundHideComplete;
                        // The transition is instant only in debug builds with
                        // INSTANT_BACKGROUND_ENABLED set.
                        this.currentBgTranstion.StartIn(debug.isDebugBuild && gameConfig.INSTANT_BACKGROUND_ENABLED);
                    }
                    else
                    {
                        this.ShowNewBackground();
                    }

                }
                else
                {
                    //if the bg has changed in-between the same bg is called again need to update the effect first
                    //goes into here when background is already opened then switching camera angle
                    //still in same background but different effect
                    if (currentBackground.currentEffect != eve.bgEffect ||
                        eve.bgEffectValue != currentBackground.currentEffectValue)
                    {
                        // Both the effect type and its value are compared, so a new dim strength
                        // alone re-applies the effect.
                        this.ApplyEffect(eve.bgEffect, eve.mainBg, eve.bgEffectValue);
                    }
                    
                    //same bg but need to update the part
                    if (currentBackground.bgPart != eve.bgPart)
                    {
                        // Snaps to bgPart without animating, so an optional pan below starts from
                        // there.
                        currentBackground.SetBackgroundPart(eve.bgPart, false, 0);
                    }

                    // An animated pan reports its end through OnChangeBgPartAnimationComplete, the
                    // callback hooked up in GetBackgroundAsset. Every other case dispatches the
                    // end event immediately.
                    if (eve.isPanAnimation == true)
                    {
                        if (eve.panPart != currentBackground.bgPart)
                        {
                            // Duration 0 in debug builds with the instant flag set, otherwise the
                            // event's animationTime.
                            currentBackground.SetBackgroundPart(
                                eve.panPart,
                                true,
                                debug.isDebugBuild && gameConfig.INSTANT_BACKGROUND_ENABLED ? 0 : eve.animationTime
                            );
                        }
                        else
                        {
                            eventDispatcher.Dispatch(new BackgroundEvent(
                                "BACKGROUND_CHANGE_ENDED", currentBackground.id, currentBackground.bgPart,
                                currentBackground.mainBg, BackgroundTransitionType.FADE
                            ));
                        }
                    }
                    else
                    {
                        eventDispatcher.Dispatch(new BackgroundEvent(
                                "BACKGROUND_CHANGE_ENDED", currentBackground.id, currentBackground.bgPart,
                                currentBackground.mainBg, BackgroundTransitionType.FADE
                            ));
                    }
                }
            }
            else
            {
                //transition split screen

                this.splitBgPart = eve.bgPart;
                // Stored for ShowNewSplitBackground, which may run later from
                // OnCharacterExitComplete.
                this.splitBgId = eve.bgId;

                // Unlike the main path, the pan flag is copied straight from the event. The show
                // code checks again whether the part actually differs.
                this.isDelayedPanAnimation = eve.isPanAnimation;
                this.delayedPanPart = eve.panPart;
                this.delayedPanTime = eve.animationTime;

                if (this.currentSplitBackground != null)
                {
                    // Same split id: snap the part. If the pan target is already reached, only the
                    // effect and the end event are needed; otherwise control falls through and the
                    // panel is shown again.
                    if (this.currentSplitBackground.id == eve.bgId)
                    {
                        if (this.currentSplitBackground.bgPart != eve.bgPart)
                        {
                            this.currentSplitBackground.SetBackgroundPart(eve.bgPart, false, 0);
                        }

                        if (eve.isPanAnimation && currentSplitBackground.bgPart == eve.panPart)
                        {
                            // Only the effect type is compared here.
                            if (this.currentSplitBackground.currentEffect != eve.bgEffect)
                            {
                                this.ApplyEffect(eve.bgEffect, eve.mainBg, eve.bgEffectValue);
                            }

                            eventDispatcher.Dispatch(new BackgroundEvent(
                                "BACKGROUND_CHANGE_ENDED", this.currentSplitBackground.id,
                                this.currentSplitBackground.bgPart, false, BackgroundTransitionType.FADE
                            ));
                            return;
                        }
                        
                    }
                
                } else if (eve.bgId != "UNSET")
                {
                    //if there is a background hide the current then show again
                    this.eventDispatcher.Register("CHARACTER_EXIT_COMPLETE", this.OnCharacterExitComplete);

                    //hide split character first
                    this.eventDispatcher.Dispatch(new CharacterEvent("EXIT_RIGHT_CHARACTER", false, false, false));
                    // The split background is shown later by OnCharacterExitComplete, after the
                    // right character has exited.
                    return;
                }


                // slidePanel is false when a split background is present. It is true only when
                // none is present and the id is "UNSET", which takes the hide branch.
                this.ShowNewSplitBackground( this.currentSplitBackground == null, eve.animationTime);

                // Skipped if ShowNewSplitBackground left currentSplitBackground null, for example
                // when the asset is missing.
                if (this.currentSplitBackground != null && this.currentSplitBackground.currentEffect != eve.bgEffect)
                {
                    this.ApplyEffect(eve.bgEffect, eve.mainBg, eve.bgEffectValue);
                }
            }
        }

        // apply background effect
        private void ApplyEffect( BackgroundEffect newEffect, bool mainBg, float newEffectValue, bool skipAnimation = false)
        {
            // Undoes the current effect of the chosen background, applies newEffect, then records
            // it. mainBg selects currentBackground or currentSplitBackground, and that background
            // must be non-null. Effects other than DIMMED and RAIN, such as NORMAL, are only
            // recorded.
            switch (mainBg == true ? currentBackground.currentEffect : currentSplitBackground.currentEffect)
            {
                /*
                 * 
                 * reset old effect
                 * 
                 */
                case BackgroundEffect.DIMMED:

                    if (mainBg == true)
                    {
                        
                        if (skipAnimation == true)
                        {
                            // skipAnimation snaps the dim overlay instead of animating it, as used
                            // during a swap hidden by the transition.
                            this.mainBgDimEffect.FastForwardOut();
                        } else
                        {
                            this.mainBgDimEffect.StartOut();
                        }
                    }
                    else
                    {
                        if (skipAnimation == true)
                        {
                            this.splitBgDimEffect.FastForwardOut();
                        }
                        else
                        {
                            this.splitBgDimEffect.StartOut();
                        }
                    }

                    break;

                case BackgroundEffect.RAIN:
                    // Rain is a separate effect, started and stopped through FX events rather than
                    // a tween here.
                    this.eventDispatcher.Dispatch(new FXEffectEvent("STOP_RAIN", false, false));
                    break;
                
            }

            switch (newEffect)
            {
                /*
                 * 
                 * set new effect using animation 
                 * 
                 */
                case BackgroundEffect.DIMMED:
                    if (mainBg)
                    {
                        // Only the alpha changes: newEffectValue becomes the target alpha, so 0.6
                        // fades the overlay to alpha 0.6 with its configured colour.
                        this.mainBgDimEffect.endColor = new Color(this.mainBgDimEffect.endColor.r, this.mainBgDimEffect.endColor.g, this.mainBgDimEffect.endColor.b, newEffectValue);
                        
                        if(skipAnimation == true)
                        {
                            this.mainBgDimEffect.FastForwardIn();
                        }
                        else
                        {
                            this.mainBgDimEffect.StartIn();
                        }
                        
                    }
                    else
                    {
                        this.splitBgDimEffect.endColor = new Color(this.splitBgDimEffect.endColor.r, this.splitBgDimEffect.endColor.g, this.splitBgDimEffect.endColor.b, newEffectValue);

                        if (skipAnimation == true)
                        {
                            this.splitBgDimEffect.FastForwardIn();
                        }
                        else
                        {
                            this.splitBgDimEffect.StartIn();
                        }
                    }
                    break;

                case BackgroundEffect.RAIN:
                    this.eventDispatcher.Dispatch(new FXEffectEvent("START_RAIN", false, false));
                    break;

            }

            // Recorded so the next call knows which effect to undo.
            if (mainBg)
            {
                currentBackground.currentEffect = newEffect;
                currentBackground.currentEffectValue = newEffectValue;
            } else
            {
                currentSplitBackground.currentEffect = newEffect;
                currentSplitBackground.currentEffectValue = newEffectValue;
            }
            
        }
       

        /// <summary>
        /// One-shot: it unregisters itself, then shows the split background without a slide and
        /// with zero time.
        /// </summary>
        private void OnCharacterExitComplete(GarraVel.Event obj)
        {
            this.eventDispatcher.Unregister("CHARACTER_EXIT_COMPLETE", this.OnCharacterExitComplete);
            this.ShowNewSplitBackground(false, 0f);
            
        }

        /// <summary>
        /// Shows or hides the split panel from splitBgId and splitBgPart. The id "UNSET" or a
        /// missing asset hides it.
        /// </summary>
        protected void ShowNewSplitBackground(bool slidePanel, float animationTime)
        {
            if (this.splitBgId != "UNSET")
            {
                // With "UNSET", currentSplitBackground keeps its old value so the hide callback
                // can tear it down.
                this.currentSplitBackground = GetBackgroundAsset(this.splitBgId, false);
            }

            //if it's no more background then toggle part visibility
            if (this.currentSplitBackground == null || this.splitBgId == "UNSET")
            {
                // Hiding: the tween is snapped to its in state, StartOut plays, and this callback
                // tears down and reports the end.
                this.splitEffectTween.FastForwardIn();
                this.splitEffectTween.onComplete = () => 
                {
                    
                    if (this.currentSplitBackground != null)
                    {
                        this.currentSplitBackground.gameObject.SetActive(false);

                        if (this.currentSplitBackground.foreground != null)
                        {
                            // The foreground goes back under its own background so it is stored
                            // and hidden with it.
                            this.currentSplitBackground.foreground.transform.SetParent(this.currentSplitBackground.transform, true);
                            this.currentSplitBackground.foreground.SetActive(false);
                        }

                        this.splitBgDimEffect.FastForwardOut();

                        // Reset because the dim overlay was snapped out, so ApplyEffect on the
                        // reused instance later has nothing stale to undo.
                        this.currentSplitBackground.currentEffect = BackgroundEffect.NORMAL;

                        this.currentSplitBackground = null;
                    }
                    
                    SetSplitScreenEffect(false);

                    this.eventDispatcher.Dispatch(new BackgroundEvent(
                        "BACKGROUND_CHANGE_ENDED", this.splitBgId, this.splitBgPart, false, BackgroundTransitionType.FADE
                    ));

                    this.splitEffectTween.FastForwardIn();
                };

                //hide split character first
                this.eventDispatcher.Dispatch(new CharacterEvent("EXIT_RIGHT_CHARACTER", false, false, false));
                this.splitEffectTween.StartOut();
                
            }
            else
            {
                // Showing: masking and split components are turned on before the background
                // becomes visible.
                this.SetSplitScreenEffect(true);

                this.currentSplitBackground.mainBg = false;
                this.currentSplitBackground.gameObject.SetActive(true);

                if (this.currentSplitBackground.foreground != null)
                {
                    // Split foregrounds go to splitBgForegroundContainer; main ones go to
                    // mainBgForegroundContainer.
                    this.currentSplitBackground.foreground.transform.SetParent(this.splitBgForegroundContainer.transform, true);
                    this.currentSplitBackground.foreground.SetActive(true);
                }

                this.currentSplitBackground.SetBackgroundPart(this.splitBgPart, false, 0);
                
                if (slidePanel == false)
                {
                    // Slides the panel in from its out state. The callback then starts a pending
                    // pan or reports the end.
                    this.splitEffectTween.FastForwardOut();
                    this.splitEffectTween.onComplete = () =>
                    {
                        // The pan runs only if the target differs from the part just set;
                        // otherwise the end event is sent.
                        if (this.isDelayedPanAnimation && this.currentSplitBackground.bgPart != this.delayedPanPart)
                        {
                            this.currentSplitBackground.SetBackgroundPart(
                                 this.delayedPanPart,
                                 true,
                                 debug.isDebugBuild && gameConfig.INSTANT_BACKGROUND_ENABLED ? 0 : this.delayedPanTime
                             );
                        } else
                        {
                            this.eventDispatcher.Dispatch(new BackgroundEvent(
                                "BACKGROUND_CHANGE_ENDED", this.currentSplitBackground.id, this.currentSplitBackground.bgPart, false, BackgroundTransitionType.FADE
                            ));
                        }
                        
                    };

                    this.splitEffectTween.StartIn();

                }
                else
                {
                    if (this.isDelayedPanAnimation && this.currentSplitBackground.bgPart != this.delayedPanPart)
                    {
                        this.currentSplitBackground.SetBackgroundPart(
                             this.delayedPanPart,
                             true,
                             debug.isDebugBuild && gameConfig.INSTANT_BACKGROUND_ENABLED ? 0f : this.delayedPanTime
                         );
                    } else
                    {
                        this.eventDispatcher.Dispatch(new BackgroundEvent(
                            "BACKGROUND_CHANGE_ENDED", this.currentSplitBackground.id, this.currentSplitBackground.bgPart, false, BackgroundTransitionType.FADE
                        ));  
                    }   
                }
            }
        }

        /// <summary>
        /// Runs between the transition's two halves, or directly if nothing was shown. Requires
        /// nextBg to be set; it tears down the old main background, installs nextBg, and starts the
        /// reveal with OnBackgroundShowComplete as callback.
        /// </summary>
        protected void ShowNewBackground()
        {
            //check if there is a background showing
            if (this.currentBackground != null)
            {
                //disable the current background hierarcy
                this.currentBackground.gameObject.SetActive(false);

                if (this.currentBackground.foreground != null)
                {
                    // The foreground is parented back under its background so it is deactivated
                    // and cached together with it.
                    this.currentBackground.foreground.transform.SetParent(this.currentBackground.transform, true);
                    this.currentBackground.foreground.gameObject.SetActive(false);
                }

                //reset the current background dim effect
                this.ApplyEffect(BackgroundEffect.NORMAL, true, 0f, true);
            }

            // nextBg is consumed here, so each pending background is installed once.
            this.currentBackground = this.nextBg;
            this.nextBg = null;

            if (this.currentBackground.foreground != null)
            {
                this.currentBackground.foreground.transform.SetParent(this.mainBgForegroundContainer, true);
                this.currentBackground.foreground.gameObject.SetActive(true);
            }
            
            //go to part don't animate
            this.currentBackground.SetBackgroundPart(this.nextBgPart, false, 0);
            this.currentBackground.gameObject.SetActive(true);

            //apply next effect
            this.ApplyEffect(this.nextBgEffect, true, this.nextBgEffectValue, true);

            this.currentBgTranstion.gameObject.SetActive(true);
            // The same transition object is reused, with onComplete switched from the hide handler
            // to the show handler.
            this.currentBgTranstion.onComplete = OnBackgroundShowComplete;
            this.currentBgTranstion.StartOut(debug.isDebugBuild && gameConfig.INSTANT_BACKGROUND_ENABLED);

            // Sent as soon as the reveal starts, before it finishes. BACKGROUND_CHANGE_ENDED
            // follows later.
            this.eventDispatcher.Dispatch(new BackgroundEvent(
                "BACKGROUND_CHANGE_IN_MIDDLE", this.currentBackground.id, this.currentBackground.bgPart, this.currentBackground.mainBg, BackgroundTransitionType.FADE
            ));
        }

        /// <summary>
        /// Returns the cached instance for bgId, reparented to the main or split container and
        /// stretched to fill it. Otherwise it instantiates the provider's object once and caches
        /// it. Returns null when the provider has nothing for the id.
        /// </summary>
        public UIBackground GetBackgroundAsset(string bgId, bool mainBg)
        {
            UIBackground background = GenericHelper.GetElement<string, UIBackground>(this.backgroundLookupList, bgId);
                
            if (background!=null)
            {
                // Cached instances keep their world position on reparenting, then have their
                // offsets zeroed so they fill the new container.
                background.transform.SetParent(mainBg ? mainBgContainger : splitBgContainger, true);
                RectTransform r = background.transform as RectTransform;
                r.offsetMax = Vector2.zero;
                r.offsetMin = Vector2.zero;
                return background;
            }
            background = assetsProvider.GetObject<UIBackground>(bgId);
           
            if (background == null)
            {
                debug.LogError("Background " + bgId + " not found!");
                return null;
            }
            // Unity's Instantiate makes a scene copy; the cache holds that copy, not the
            // provider's object.
            background = Instantiate(background) as UIBackground;
            background.id = bgId;

            GenericHelper.SetElement<string, UIBackground>(backgroundLookupList, bgId, background);

            background.transform.SetParent(mainBg ? mainBgContainger : splitBgContainger, false);
            background.transform.localScale = Vector3.one;

            RectTransform t = background.transform as RectTransform;
            t.anchoredPosition = Vector2.zero;
            t.offsetMax = Vector2.zero;
            t.offsetMin = Vector2.zero;

            // Starts inactive until ShowNewBackground or ShowNewSplitBackground activates it.
            background.gameObject.SetActive(false);

            // Subscribed only on creation, so each instance has one subscription. This turns every
            // animated part change into BACKGROUND_CHANGE_ENDED.
            background.onChangePartAnimationComplete += OnChangeBgPartAnimationComplete;

            return background;
        }

        /// <summary>
        /// Enables or disables all split-screen components and the main container mask together.
        /// </summary>
        protected void SetSplitScreenEffect(bool value)
        {
            foreach (MonoBehaviour b in splitScreenComponents)
            {
                b.enabled = value;
            }

            mainBgContainerMask.SetEnabled(value);
        }

        /// <summary>
        /// Hides the finished transition, then either starts the pending pan, whose end is reported
        /// by OnChangeBgPartAnimationComplete, or reports the end now.
        /// </summary>
        private void OnBackgroundShowComplete()
        {
            this.currentBgTranstion.gameObject.SetActive(false);

            //make sure delayed teim is valid
            if (this.isDelayedPanAnimation && this.delayedPanPart != this.currentBackground.bgPart)
            {
                this.currentBackground.SetBackgroundPart(
                    this.delayedPanPart,
                    true,
                    debug.isDebugBuild && gameConfig.INSTANT_BACKGROUND_ENABLED ? 0 : this.delayedPanTime
                );
                // Cleared so a later show does not repeat the pan.
                this.isDelayedPanAnimation = false;
            } else
            {
                eventDispatcher.Dispatch(new BackgroundEvent(
                    "BACKGROUND_CHANGE_ENDED", currentBackground.id, currentBackground.bgPart, currentBackground.mainBg, BackgroundTransitionType.FADE
                ));
            }

        }

        /// <summary>
        /// The main dim is snapped off while the transition covers the screen, before the swap.
        /// </summary>
        private void OnBackgroundHideComplete()
        {
            //reset the current background dim effect
            this.mainBgDimEffect.FastForwardOut();
            this.ShowNewBackground();
        }

        /// <summary>
        /// Called when an animated SetBackgroundPart finishes its move.
        /// </summary>
        private void OnChangeBgPartAnimationComplete()
        {
            eventDispatcher.Dispatch(new BackgroundEvent(
                "BACKGROUND_CHANGE_ENDED", currentBackground.id, currentBackground.bgPart, currentBackground.mainBg, BackgroundTransitionType.FADE
            ));
        }

        /// <summary>
        /// Needed to remove the dispatcher subscriptions, since nothing else here unregisters
        /// CHANGE_BACKGROUND.
        /// </summary>
        public void Clean()
        {
            eventDispatcher.Unregister("CHANGE_BACKGROUND", OnChangeBackground);
            eventDispatcher.Unregister("CHARACTER_EXIT_COMPLETE", this.OnCharacterExitComplete);
        }

        /// <summary>
        /// Debug-only toggle state, kept apart from the split state set by background events.
        /// </summary>
        bool toggleSplitScreen = false;
        /// <summary>
        /// The Space key toggles the split mask on and off in debug builds.
        /// </summary>
        private void Update()
        {
            if (debug.isDebugBuild && Input.GetKeyDown(KeyCode.Space))
            {
                toggleSplitScreen = !toggleSplitScreen;
                this.SetSplitScreenEffect(toggleSplitScreen);
            }

        }

    }

}
