using System;
using System.Collections.Generic;
using UnityEngine;
namespace GarraVel
{
    /// <summary>
    /// It can be used to display Popups on the top of a game.
    /// Any Popup can't be displayed without PopupManager.
    /// Popups can be displayed in queue.
    /// </summary>
    public sealed class PopupManager : MonoBehaviour, IUseLogger
    {
        /// <summary>
        /// Placeholder object that holds popups.
        /// 
        /// This game object should contain UILayerComponent component
        /// because popup manager will take depth from the layer.
        /// </summary>
        public GameObject popupsLayer;
        /// <summary>
        /// Shadow game object.
        /// </summary>
        public GameObject popupShadow;
        /// <summary>
        /// Tween which controls displaying and closing popups.
        /// 
        /// Please make sure that provider is set,
        /// especially if you use serialization.
        /// 
        /// Otherwise PopupManager can't be initialized properly.
        /// </summary>
        public IPopupTweenProvider popupTweenProvider;
        /// <summary>
        /// Shadow manipulation tween provider.
        /// </summary>
        public IPopupShadowTweenProvider popupShadowTweenProvider;
        /// <summary>
        /// Action which will be triggered on opened popups list change.
        /// Use popupManager.GetAllOpenedPopups() to get list of opened popups.
        /// </summary>
        public Action onPopupsListChange;
        
        /// <summary>
        /// Container for the popup in queue.
        /// </summary>
        private class PopupNode
        {
            /// <summary>
            /// Popup current state.
            /// </summary>
            public PopupState state;
            /// <summary>
            /// Popup game object name.
            /// </summary>
            public string popupName;
            /// <summary>
            /// Parent object for popup's game object.
            /// </summary>
            public GameObject container;
            /// <summary>
            /// Manipulated popup.
            /// </summary>
            public Popup popup;
            /// <summary>
            /// Index of the popup. Used for inner sorting in the queue.
            /// </summary>
            public int inQueueIndex;
            /// <summary>
            /// List of childs popup nodes.
            /// </summary>
            public readonly List<PopupNode> childs = new List<PopupNode>();
            /// <summary>
            /// If `true` then popup will be closed.
            /// </summary>
            public bool shoulbBeClosed;
            /// <summary>
            /// Tween which manipulates with popup container.
            /// </summary>
            public IPopupTweenProvider activeTweener;
            /// <summary>
            /// Parent of popup node.
            /// </summary>
            public PopupNode parent
            {
                // Resolves to null once the parent has been collected, so a detached or removed
                // node reads as a root.
                get
                {
                    return _weakParent != null && _weakParent.IsAlive
                        ? _weakParent.Target as PopupNode
                        : null;
                }
                set
                {
                    _weakParent = value != null
                        ? new WeakReference(value)
                        : null;
                }
            }
            /// <summary>
            /// Root popup node.
            /// </summary>
            public PopupNode rootNode
            {
                // Walks parent links to the top; a node whose parent is gone is its own root.
                get
                {
                    var parentPopupNode = parent;
                    if (parentPopupNode != null)
                    {
                        return parentPopupNode.rootNode;
                    }
                    return this;
                }
            }
            /// <summary>
            /// Weak link to parent.
            /// We can't use `strong` link because popup manager may destroy node and parent even if them are refereneced.
            /// That action will lead to error.
            /// </summary>
            private WeakReference _weakParent;
        }
        
        /// <summary>
        /// List of root popup nodes.
        /// </summary>
        private readonly List<PopupNode> _popups = new List<PopupNode>();
        /// <summary>
        /// Current displayed popup node.
        /// </summary>
        private PopupNode _currentPopupNode;
        /// <summary>
        /// Parent container for all popups.
        /// </summary>
        private Transform _popupContainer;
        /// <summary>
        /// Logger.
        /// </summary>
        private ILogger _logger;
        /// <summary>
        /// Base popup depth based on popup layer.
        /// </summary>
        private int _popupLayerBaseDepth;
        /// <summary>
        /// Popups display layer.
        /// </summary>
        private int _displayLayer;
        /// <summary>
        /// Popup manager initialization flag.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Current popup tween in progress.
        /// If `false` then popup can be closed at any time.
        /// </summary>
        private bool _popupChangeInProgress;
        /// <summary>
        /// `true` if some popup was scheduled to closing.
        /// </summary>
        private bool _somePopupsWasMarkedToClose;
        /// <summary>
        /// `true` if popup nodes list was changed.
        /// </summary>
        private bool _popupListWasChanged;
        
        /// <summary>
        /// Manual initialization. 
        /// </summary>
        public void Initialize()
        {
            // Start calls the same routine, and the initialized flag makes the second call a
            // no-op.
            InitializeInternal();
        }
        
        /// <summary>
        /// Get list of all opened popups.
        /// </summary>
        public IEnumerable<Popup> GetAllOpenedPopups()
        {
            // Returns a fresh list each call, so callers may keep or change it without touching
            // the manager's tree.
            var output = new List<Popup>();
            AppendOpenedPopups(output, _popups);
            return output;
        }

        /// <summary>
        /// Show or not any popup.
        /// </summary>
        public bool AnyPopupIsShowed
        {
            get
            {
                // True while a node is current even if its container has not finished sliding in.
                return _currentPopupNode != null;
            }
        }
        
        /// <summary>
        /// Current in queue popup. It can be not `null` but hidden (if it isn't ready to show yet)!
        /// </summary>
        public Popup CurrentPopup
        {
            get
            {
                return _currentPopupNode == null ? null : _currentPopupNode.popup;
            }
        }
        
        /// <summary>
        /// Popup base depth. Depth based on popup layer.
        /// All popups will be positioned based on it.
        /// </summary>
        public int PopupBaseDepth
        {
            get
            {
                return _popupLayerBaseDepth;
            }
        }
        
        /// <summary>
        /// Set logger instance.
        /// </summary>
        public void SetLogger(ILogger value)
        {
            _logger = value;
        }
        
        /// <summary>
        /// Get parent popup for choosen popup (if exists).
        /// </summary>
        public Popup GetParentPopup(Popup childPopup)
        {
            if (childPopup == null)
            {
                throw new ArgumentNullException("childPopup");
            }
            
            // Only nodes still in the tree are found; a popup already removed gets null here.
            var popupNode = FindPopupNode(childPopup);
            if (popupNode != null && popupNode.parent != null)
            {
                return popupNode.parent.popup;
            }
            return null;
        }
        
        /// <summary>
        /// Get child popups of choosen popup. 
        /// </summary>
        public IEnumerable<Popup> GetChildPopups(Popup popup)
        {
            if (popup == null)
            {
                throw new ArgumentNullException("popup");
            }

            var output = new List<Popup>();
            
            var popupNode = FindPopupNode(popup);
            if (popupNode == null)
            {
                return output;
            }

            var popupNodeChilds = popupNode.childs;
            for (int i = 0, count = popupNodeChilds.Count; i < count; i++)
            {
                var popupNodeChild = popupNodeChilds[i];
                // Children marked to close but not yet removed stay in the list until their tween
                // ends, so they are filtered out here.
                if (popupNodeChild.shoulbBeClosed || popupNodeChild.popup == null)
                {
                    continue;
                }
                output.Add(popupNodeChild.popup);
            }
            
            return output;
        }

        /// <summary>
        /// Open new popup. Noramlly new popup will be added to end of queue.
        /// If `parentPopup` is selected then popup be parent-attached. Parent-attached popup will be closed
        /// when popup manager will close parent (depend on popup parameters).
        /// </summary>
        public void ShowPopup(Popup popup, Popup parentPopup = null)
        {
            if (popup == null)
            {
                throw new ArgumentNullException("popup");
            }
            
            // Search popup with the same instance.
            var popupNode = FindPopupNode(popup);
            if (popupNode != null)
            {
                if (_logger != null)
                {
                    _logger.LogFormat(
                        LogType.Error,
                        "[PopupManager] Popup '{0}' is opened. Can't open it second time.",
                        popup.name
                    );
                }
                return;
            }
            
            PopupNode parentPopupNode = null;
            if (parentPopup != null)
            {
                parentPopupNode = FindPopupNode(parentPopup);
                if (parentPopupNode == null)
                {
                    if (_logger != null)
                    {
                        _logger.LogFormat(
                            LogType.Error,
                            "[PopupManager] Can't open popup '{0}' as child of popup '{1}' as parent. Selected parent popup is not opened.",
                            popup.name,
                            parentPopup.name
                        );
                    }
                    // The popup is disposed of rather than left orphaned when its parent is not
                    // open.
                    popup.RemoveSelf();
                    return;
                }
            }

            if (_logger != null)
            {
                _logger.LogFormat(
                    LogType.Log,
                    "[PopupManager] Show popup '{0}'.",
                    popup.name
                );
            }
            
            popupNode = new PopupNode();
            // Each popup gets its own container so tweens move the container and never the popup's
            // own transform.
            popupNode.container = new GameObject("container");
            popupNode.container.layer = _displayLayer;
            // Kept inactive until a tween provider's MoveIn activates it, so queued popups stay
            // invisible.
            popupNode.container.SetActive(false);
            popupNode.popup = popup;
            popupNode.popupName = popup.gameObject.name;
            if (parentPopupNode != null)
            {
                popupNode.parent = parentPopupNode;
                parentPopupNode.childs.Add(popupNode);
                
                // Sorting reassigns insertion indices before sorting, so equal priorities keep
                // arrival order, the new node last among its peers.
                SortPopupNodesList(parentPopupNode.childs);
            }
            else
            {
                _popups.Add(popupNode);
                
                SortPopupNodesList(_popups);
            }
            // Set before any work so NotifyPopupListChange below fires exactly once for this call.
            _popupListWasChanged = true;
            
            var popupGameObject = popup.gameObject;
            // The container is parented first and the popup second; worldPositionStays false keeps
            // local layout values unchanged.
            popupNode.container.transform.SetParent(_popupContainer, false);
            popupGameObject.transform.SetParent(popupNode.container.transform, false);
            
            popupGameObject.SetActive(true);
            popup.Setup(_displayLayer);
            popupNode.state = PopupState.Queued;
            popup.OnQueued();
            
            // Does nothing while another popup is tweening; the running tween's completion calls
            // it again.
            UpdatePopupsQueue();
            NotifyPopupListChange();
        }
        
        /// <summary>
        /// Close popup.
        /// </summary>
        public void ClosePopup(Popup popup)
        {
            var popupNode = FindPopupNode(popup);
            if (popupNode == null)
            {
                if (_logger != null)
                {
                    _logger.LogFormat(
                        LogType.Warning,
                        "[PopupManager] Can't close popup '{0}'. Popup was not opened.",
                        popup
                    );
                }
                return;
            }
            
            if (_logger != null)
            {
                _logger.LogFormat(
                    LogType.Log,
                    "[PopupManager] Close popup '{0}'.",
                    popup.name
                );
            }

            // Closed children with DeatachOnParentClose are reattached to the nearest open
            // ancestor instead of closing.
            MarkToClose(popupNode, true, false);
            // Nodes related to the current popup survive this pass and are removed after its
            // MoveOut completes.
            RemoveAllScheduledToClosePopups();
            UpdatePopupsQueue();
            
            NotifyPopupListChange();
        }
        
        /// <summary>
        /// Close all opened popups.
        /// </summary>
        public void CloseAllPopups(bool instantly = true)
        {
            // closeAll is true, so even detachable children are closed rather than reattached.
            foreach (var popupNode in _popups)
            {
                MarkToClose(popupNode, true, true);
            }
            RemoveAllScheduledToClosePopups();
            // Passing instantly hides the shadow without a fade when nothing remains.
            UpdatePopupsQueue(instantly);
            
            NotifyPopupListChange();
        }

        /// <summary>
        /// Initialize popup manager.
        /// </summary>
        private void Start()
        {
            InitializeInternal();
        }
        
        private void OnDestroy()
        {
            // Runs before providers are cleaned up so removal can still cancel tweens through
            // them.
            CloseAllPopups(true);

            if (popupTweenProvider != null)
            {
                popupTweenProvider.Cleanup();
                popupTweenProvider = null;
            }
            if (popupShadowTweenProvider != null)
            {
                popupShadowTweenProvider.Cleanup();
                popupShadowTweenProvider = null;
            }
        }

        /// <summary>
        /// A popup destroyed with GameObject.Destroy reads as null through Unity's overloaded
        /// equality, which is what this check relies on.
        /// </summary>
        private void Update()
        {
            // Check if popup was destroyed but isn't closed.
            if (_currentPopupNode != null && !_currentPopupNode.shoulbBeClosed && _currentPopupNode.popup == null)
            {
                if (_logger != null)
                {
                    _logger.LogFormat(
                        LogType.Error,
                        "[PopupManager] Popup named '{0}' was destroyed but not closed. Please use Close method in Popup class instead GameObject.Destroy().",
                        _currentPopupNode.popupName
                    );
                }
                // Only marked; actual removal waits for MoveOut of the current node to finish.
                MarkToClose(_currentPopupNode, true, false);
                UpdatePopupsQueue();
            }
        }

        /// <summary>
        /// Manual initialization. 
        /// </summary>
        private void InitializeInternal()
        {
            // Guards against running twice when both Initialize and Start are called.
            if (_isInitialized)
            {
                return;
            }
            
            if (popupsLayer == null)
            {
                throw new NullReferenceException("popupsLayer");
            }

            if (popupShadow == null && _logger != null)
            {
                _logger.Log(
                    LogType.Warning,
                    "[PopupManager] PopupShadow is null."
                );
            }
            if (popupTweenProvider == null)
            {
                throw new NullReferenceException("popupTweenProvider");
            }
            if (popupShadow != null && popupShadowTweenProvider == null && _logger != null)
            {
                _logger.Log(
                    LogType.Warning,
                    "[PopupManager] PopupShadowTweenProvider is null."
                );
            }
            
            _isInitialized = true;
            // Containers take this object's layer so popups render on the same layer as the
            // manager.
            _displayLayer = this.gameObject.layer;
            
            var uiLayerComponent = popupsLayer.GetComponentByInterface<IPanel>();
            if (uiLayerComponent != null)
            {
                _popupLayerBaseDepth = uiLayerComponent.depth;
            }
            else if (_logger != null)
            {
                _logger.Log(
                    LogType.Warning,
                    "[PopupManager] PopupsLayer doesn't contains component implementing IPanel interface - can't get base depth which is used to adjust popups depth"
                );
            }
            
            _popupContainer = popupsLayer.transform;

            popupTweenProvider.Initialize();
            if (popupShadow != null && popupShadowTweenProvider != null)
            {
                popupShadowTweenProvider.Initialize(popupShadow);
            }

            // Popups shown before initialization were only queued; this starts displaying them.
            UpdatePopupsQueue();
        }

        #region Popups state update
        /// <summary>
        /// Update popups state.
        /// </summary>
        private void UpdatePopupsQueue(bool instantly = false)
        {
            if (!_isInitialized)
            {
                return;
            }
            
            // One transition at a time; the tween completion callback re-enters this method.
            if (_popupChangeInProgress)
            {
                return;
            }
            
            // A pass of this may close the current node and start a transition, hence the second
            // check.
            FindAndCloseDestroyedPopups();
            if (_popupChangeInProgress)
            {
                return;
            }
            
            var nextPopupNode = GetCurrentNodePretender();
            
            if (nextPopupNode == null)
            {
                HideShadow(instantly);
            }
            else
            {
                ShowShadow(instantly);
            }

            // Shadow state is refreshed above even when the displayed popup stays the same.
            if (nextPopupNode == _currentPopupNode)
            {
                return;
            }
            
            // A different pretender while one is current means the current must slide out first;
            // the next is moved in after.
            if (_currentPopupNode == null)
            {
                TryMoveInNextPopup(instantly);
            }
            else
            {
                MoveOutCurrentPopup(instantly);
            }
        }

        /// <summary>
        /// Show next popup in queue with tween and UI animation if exists.
        /// </summary>
        private void TryMoveInNextPopup(bool instantly)
        {
            _popupChangeInProgress = true;
            var nextPopupNode = GetCurrentNodePretender();
            _currentPopupNode = nextPopupNode;
            if (nextPopupNode == null)
            {
                HideShadow();
                return;
            }
            ShowShadow();
            
            var nextPopup = nextPopupNode.popup;
            // A node that was hidden to make room for a child returns through Queued, so callbacks
            // stay in order Hidden then PrepareToShow.
            if (nextPopupNode.state == PopupState.Hideing)
            {
                nextPopupNode.state = PopupState.Queued;
                nextPopup.OnHiden();
            }
            if (nextPopupNode.state == PopupState.Queued)
            {
                nextPopupNode.state = PopupState.Showing;
                nextPopup.OnPrepareToShow();
            }
            
            var customPopupTweenProvider = nextPopup.customTweenProvider;
            // A popup's own provider wins; otherwise the manager's shared provider is used.
            var currentPopupTweenProvider = customPopupTweenProvider ?? popupTweenProvider;
            nextPopupNode.activeTweener = currentPopupTweenProvider;
            currentPopupTweenProvider.MoveIn(
                nextPopupNode.container,
                delegate
                {
                    // A null tweener means CancelTween already ran, so a late completion is
                    // ignored.
                    if (nextPopupNode.activeTweener == null)
                    {
                        return;
                    }
                    nextPopupNode.activeTweener = null;

                    if (nextPopupNode.state == PopupState.Showing)
                    {
                        nextPopupNode.state = PopupState.Showed;
                        // The popup may have been destroyed during the tween, so it is checked
                        // again.
                        if (nextPopup != null)
                        {
                            nextPopup.OnShowed();
                        }
                    }

                    _popupChangeInProgress = false;
                    UpdatePopupsQueue();
                }
            );
        }

        /// <summary>
        /// Hide current popup with custom tween and UI animation.
        /// </summary>
        private void MoveOutCurrentPopup(bool instantly)
        {
            _popupChangeInProgress = true;
            var currentPopupNode = _currentPopupNode;
            var currentPopup = _currentPopupNode.popup;
            if (currentPopup != null)
            {
                // A popup still Showing is first completed to Showed so every popup gets OnShowed
                // before OnPrepareToHide.
                if (currentPopupNode.state == PopupState.Showing)
                {
                    currentPopupNode.state = PopupState.Showed;
                    currentPopup.OnShowed();
                }
                if (currentPopupNode.state == PopupState.Showed)
                {
                    currentPopupNode.state = PopupState.Hideing;
                    currentPopup.OnPrepareToHide();
                }
            }
            
            var customPopupTweenProvider = currentPopup != null ? currentPopup.customTweenProvider : null;
            var currentPopupTweenProvider = customPopupTweenProvider ?? popupTweenProvider;
            currentPopupNode.activeTweener = currentPopupTweenProvider;
            currentPopupTweenProvider.MoveOut(
                currentPopupNode.container,
                delegate
                {
                    if (currentPopupNode.activeTweener == null)
                    {
                        return;
                    }
                    currentPopupNode.activeTweener = null;
                    
                    if (currentPopupNode.state == PopupState.Hideing)
                    {
                        currentPopupNode.state = PopupState.Queued;
                        if (currentPopup != null)
                        {
                            currentPopup.OnHiden();
                        }
                    }
                    
                    // Cleared before removal so the outgoing node is no longer related to current
                    // and can be removed now.
                    _currentPopupNode = null;
                    _popupChangeInProgress = false;

                    RemoveAllScheduledToClosePopups();
                    UpdatePopupsQueue(instantly);
                }
            );
        }
        #endregion

        #region Delete Popups
        /// <summary>
        /// Iterate by every popup node and find destroyed popups without scheduling them to closing.
        /// </summary>
        private void FindAndCloseDestroyedPopups()
        {
            // Each pass stops after the first change because marking can reshape the lists being
            // iterated; repeats until a pass changes nothing.
            while (FindAndCloseDestroyedPopups(_popups)) {}
        }

        /// <summary>
        /// Iterate by popup nodes list and find first popup without scheduling it to closing.
        /// </summary>
        private bool FindAndCloseDestroyedPopups(List<PopupNode> popupNodes)
        {
            foreach (var popupNode in popupNodes)
            {
                if (popupNode.popup == null && MarkToClose(popupNode, true, false))
                {
                    return true;
                }
                
                // The result of this nested search is ignored; a later outer pass picks up any
                // change it made.
                FindAndCloseDestroyedPopups(popupNode.childs);
            }
            
            return false;
        }

        /// <summary>
        /// Mark node as scheduled to closing.
        /// If `closeAll` then all popup's childs will be scheduled even if `DeatachOnParentClose` is `true`
        /// </summary>
        private bool MarkToClose(PopupNode popup, bool isRoot, bool closeAll)
        {
            // Only non-root children that are still open, alive and flagged detachable are moved
            // instead of closed.
            if (!closeAll 
                && !isRoot 
                && !popup.shoulbBeClosed 
                && popup.popup != null
                && popup.popup.DeatachOnParentClose
            )
            {
                // relocate node to next available root.
                var lastParent = popup.parent;
            
                var emerdgedParent = lastParent;
                var someParent = popup;
                // Climbs past every ancestor being closed; someParent ends as the highest closing
                // ancestor under the new parent.
                while (emerdgedParent != null && emerdgedParent.shoulbBeClosed)
                {
                    someParent = emerdgedParent;
                    emerdgedParent = emerdgedParent.parent;
                }

                // No ancestor is closing, so nothing moves and false reports no change.
                if (lastParent == emerdgedParent)
                {
                    return false;
                }
            
                lastParent.childs.Remove(popup);
                popup.parent = emerdgedParent;
            
                var nextParentChilds = emerdgedParent != null ? emerdgedParent.childs : _popups;
                var nextParentIndex = nextParentChilds.IndexOf(someParent);
                // Placed where its closing ancestor sits (index 0 if not found); the following
                // sort settles the final order.
                nextParentChilds.Insert(Math.Max(0, nextParentIndex), popup);
                SortPopupNodesList(nextParentChilds);
                _popupListWasChanged = true;
                // True tells the caller the child list changed, so its loop must restart.
                return true;
            }
            
            if (!popup.shoulbBeClosed)
            {
                _somePopupsWasMarkedToClose = true;
                popup.shoulbBeClosed = true;
                if (popup.popup != null)
                {
                    popup.popup.OnPrepareToClose();
                }
            }
            
            bool atLeastOne = false;
            var childs = popup.childs;
            for (int i = 0, count = childs.Count; i < count; i++)
            {
                if (MarkToClose(childs[i], false, closeAll))
                {
                    atLeastOne = true;
                    // Set to -1 so the increment restarts at index 0, because a child was moved
                    // out of this list.
                    i = -1;
                    count = childs.Count;
                }
            }
            return atLeastOne;
        }

        /// <summary>
        /// Remove all popups scheduled to close.
        /// </summary>
        private void RemoveAllScheduledToClosePopups()
        {
            if (_somePopupsWasMarkedToClose == false) return;
            _somePopupsWasMarkedToClose = false;
            
            var popupsScheduledToClose = new List<PopupNode>();
            CollectAllPopupsScheduledToClose(_popups, popupsScheduledToClose);
            for (int i = 0, count = popupsScheduledToClose.Count; i < count; i++)
            {
                RemovePopup(popupsScheduledToClose[i]);
            }

            _popupListWasChanged = true;
        }

        /// <summary>
        /// Iterate through popup nodes and collect popups scheduled to close.
        /// </summary>
        private void CollectAllPopupsScheduledToClose(List<PopupNode> popups, List<PopupNode> output)
        {
            for (int i = 0, count = popups.Count; i < count; i++)
            {
                var popupNode = popups[i];
                if (popupNode.shoulbBeClosed)
                {
                    if (IsRelatedWithCurrent(popupNode))
                    {
                        // The flag is set again so a later call retries removal once this node is
                        // no longer current.
                        _somePopupsWasMarkedToClose = true;
                    }
                    else
                    {
                        output.Add(popupNode);
                    }
                }
                
                // Children are visited even when the parent was collected, so one node may be
                // collected twice when both are closing.
                CollectAllPopupsScheduledToClose(popupNode.childs, output);
            }
        }

        /// <summary>
        /// Check if current queue node is related to desired node.
        /// </summary>
        private bool IsRelatedWithCurrent(PopupNode popupNode)
        {
            var somePopupNode = _currentPopupNode;
            while (somePopupNode != null)
            {
                if (somePopupNode == popupNode)
                {
                    return true;
                }
                somePopupNode = somePopupNode.parent;
            }
            return false;
        }
        #endregion
        
        #region General
        /// <summary>
        /// Removed popup from node list and destroy popup (and childs if presented).
        /// </summary>
        private void RemovePopup(PopupNode popupNode)
        {
            var parent = popupNode.parent;
            var list = parent == null ? _popups : parent.childs;
            // Detached from its list first so recursive removal of children cannot reach it again.
            list.Remove(popupNode);
            popupNode.parent = null;

            // Remove popup if present
            var popup = popupNode.popup;
            if (popup != null)
            {
                // Walks the remaining state steps so the popup receives every hide callback in
                // order before removal.
                if (popupNode.state == PopupState.Showing)
                {
                    popupNode.state = PopupState.Showed;
                    popup.OnShowed();
                }
                if (popupNode.state == PopupState.Showed)
                {
                    popupNode.state = PopupState.Hideing;
                    popup.OnPrepareToHide();
                }
                if (popupNode.state == PopupState.Hideing)
                {
                    popupNode.state = PopupState.Queued;
                    popup.OnHiden();
                }
                
                popup.gameObject.SetActive(false);
                popup.transform.SetParent(null, false);
                popup.RemoveSelf();
            }
            
            // Cancelled before the container is destroyed, since cancel needs the container still
            // alive.
            CancelTween(popupNode);
            if (popupNode.container)
            {
                UnityEngine.Object.Destroy(popupNode.container);
            }
            
            popupNode.container = null;
            popupNode.popup = null;
            popupNode.parent = null;
            popupNode.state = PopupState.Closed;
            
            // Clear popup childs list and remove them.
            var popupNodeChilds = new List<PopupNode>(popupNode.childs);
            popupNode.childs.Clear();
            foreach (var popupNodeChild in popupNodeChilds)
            {
                RemovePopup(popupNodeChild);
            }
        }
        
        /// <summary>
        /// Cancel popup active tween.
        /// </summary>
        private void CancelTween(PopupNode popupNode)
        {
            var popupTweenProvider = popupNode.activeTweener;
            var containerGameObject = popupNode.container;
            if (popupTweenProvider == null || containerGameObject == null)
            {
                return;
            }
            
            popupNode.activeTweener = null;
            popupTweenProvider.Cancel(containerGameObject);
        }
        
        /// <summary>
        /// Hide shadow.
        /// </summary>
        private void HideShadow(bool instantly = false)
        {
            if (popupShadow == null || popupShadowTweenProvider == null)
            {
                return;
            }
            
            if (instantly)
            {
                popupShadowTweenProvider.HideInstantly();
            }
            else
            {
                popupShadowTweenProvider.Hide(null);
            }
        }

        /// <summary>
        /// Show shadow.
        /// </summary>
        private void ShowShadow(bool instantly = false)
        {
            if (popupShadow == null || popupShadowTweenProvider == null)
            {
                return;
            }
            
            // The instantly flag is not used here; showing always fades.
            popupShadowTweenProvider.Show(null);
        }
        
        /// <summary>
        /// Find first popup node.
        /// </summary>
        private PopupNode FindPopupNode(Popup popup)
        {
            return FindPopupNode(popup, _popups);
        }
        
        /// <summary>
        /// Recursively find first popup node in popup nodes.
        /// </summary>
        private static PopupNode FindPopupNode(Popup popup, List<PopupNode> popupNodes)
        {
            var count = popupNodes.Count;
            for (var i = 0; i < count; i ++)
            {
                var node = popupNodes[i];
                // Depth-first search: a node's children are searched before its later siblings.
                if (node.popup != popup)
                {
                    var childNode = FindPopupNode(popup, node.childs);
                    if (childNode != null)
                    {
                        return childNode;
                    }
                }
                else
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Recursively find all opened (i.e not scheduled to closing) popups.
        /// </summary>
        private void AppendOpenedPopups(List<Popup> output, List<PopupNode> popups)
        {
            foreach (var popupNode in popups)
            {
                if (!popupNode.shoulbBeClosed && popupNode.popup != null)
                {
                    output.Add(popupNode.popup);
                }
                
                AppendOpenedPopups(output, popupNode.childs);
            }
        }
        
        /// <summary>
        /// Get popup node which will be possibly displayed.
        /// </summary>
        private PopupNode GetCurrentNodePretender()
        {
            return GetCurrentNodePretender(_popups);
        }

        /// <summary>
        /// Get popup node which will be possibly displayed.
        /// </summary>
        private PopupNode GetCurrentNodePretender(List<PopupNode> nodes)
        {
            for (int i = 0, count = nodes.Count; i < count; i++)
            {
                var node = nodes[i];
                var nextNode = GetCurrentNodePretender(node);
                if (nextNode != null)
                {
                    return nextNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Get last in queue popup for selected popup node.
        ///
        /// Example:
        /// If selected node doesn't have child then it will be returned.
        /// Otherwise last in queue child node will be returned.
        /// </summary>
        private PopupNode GetCurrentNodePretender(PopupNode node)
        {
            // A closing node hides its whole subtree, even children that would be detached.
            if (node.shoulbBeClosed)
            {
                return null;
            }
            // The first open child in queue order wins over its parent, so children display on top
            // of parents.
            var childsNextPretendedNode = GetCurrentNodePretender(node.childs);
            if (childsNextPretendedNode != null)
            {
                return childsNextPretendedNode;
            }
            return node;
        }
        
        /// <summary>
        /// Notify about popup list change.
        /// </summary>
        private void NotifyPopupListChange()
        {
            if (_popupListWasChanged == false) return;
            _popupListWasChanged = false;
            if (onPopupsListChange != null)
            {
                onPopupsListChange();
            }
        }
        #endregion
        
        #region Sort by priority
        /// <summary>
        /// Sort list of popup nodes by popup priority.
        /// </summary>
        private static void SortPopupNodesList(List<PopupNode> popups)
        {
            var count = popups.Count;
            // Indices record the current order so the non-stable List.Sort still keeps ties in
            // insertion order.
            for (int i = 0; i < count; i++)
            {
                popups[i].inQueueIndex = i;
            }
            popups.Sort(SortByPriority);
        }
        
        /// <summary>
        /// Sort popup nodes by priority.
        /// </summary>
        private static int SortByPriority(PopupNode a, PopupNode b)
        {
            var ap = (int)a.popup.Priority;
            var bp = (int)b.popup.Priority;
            if (ap != bp)
            {
                // Lower priority values sort first and so are shown first.
                return ap >= bp ? 1 : -1;
            }

            var ai = a.inQueueIndex;
            var bi = b.inQueueIndex;
            if (ai != bi)
            {
                return ai >= bi ? 1 : -1;
            }
            
            return 0;
        }
        #endregion
    }
}
