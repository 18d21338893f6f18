using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


namespace GarraVel
{
	/// <summary>
	/// Base class for all popup/views related in one way or another to the AbstractWindowManager.
	/// </summary>
	/// <description>
	/// Since the window/popup may not be visible at all after startup, be sure to have transformation tools and almost all of the components disabled.
	/// You can find all the main window initialization operations under the Show() method.
	///
	/// Possible popup states:
	/// QUEUED -> SHOWING -> SHOWED -> HIDEING -> QUEUED
	///                                       \-> CLOSED
	/// </description>
	public class Popup : MonoBehaviour
	{
		/// <summary>
		/// Shared by all popups and keyed by class name; a name that fails to resolve is cached as
		/// null, so it is not looked up again.
		/// </summary>
		public static Dictionary<string, System.Type> customTweenCache = new Dictionary<string, System.Type>();

		/// <summary>
		/// Delegate template to notify subscriber about popup status changes.
		/// </summary>
		public delegate void PopupAction(Popup popup);

		/// <summary>
		/// Once this action is called - the popup is queued (available for show/hide).
		/// </summary>
		public event PopupAction onQueued;

		/// <summary>
		/// Once this action is called - the popup is ready to be shown.
		/// </summary>
		public event PopupAction onPrepareToShow;

		/// <summary>
		/// Once this action is called - the popup is shown.
		/// </summary>
		public event PopupAction onShowed;

		/// <summary>
		/// Once this action is called - the popup is being prepared to hide.
		/// </summary>
		public event PopupAction onPrepareToHide;

		/// <summary>
		/// Once this action is called - the popup is hiden.
		/// </summary>
		public event PopupAction onHiden;

		/// <summary>
		/// Once this action is called - the popup is ready to be closed.
		/// </summary>
		public event PopupAction onPrepareToClose;

		/// <summary>
		/// Once this action is called - the popup is closed.
		/// </summary>
		public event PopupAction onClosed;

		/// <summary>
		/// Gets the current state of the popup.
		/// </summary>
		/// <value>The state.</value>
		public PopupState popupState { get; private set; }

		/// <summary>
		/// Gets the (only one) parent popup.
		/// </summary>
		/// <value>The parent popup.</value>
		public Popup ParentPopup
		{
			get
			{
				// Without a manager (before Show or after Close) there is no parent.
				return popupManager != null ? popupManager.GetParentPopup(this) : null;
			}
		}

		/// <summary>
		/// Gets all child popups or empty enumerable if no child popups.
		/// Use it instead of ParentPopup when popup can have multiple child popups.
		/// </summary>
		/// <returns>The child popups.</returns>
		public IEnumerable<Popup> GetChildPopups()
		{
			// Without a manager (before Show or after Close) there are no child popups.
			if (popupManager != null)
				return popupManager.GetChildPopups(this);

			return new List<Popup>();
		}

		/// <summary>
		/// Custom tween provider to apply tween for this popup. 
		/// Must be a fully qualified class name with namespace that implements PopupTweenProvider interface.
		/// </summary>
		public string customTweenProviderClassName;

		/// <summary>
		/// Backing field for the provider; it is replaced on each read while a class name is set.
		/// </summary>
		IPopupTweenProvider _customTweenProvider = null;
		public IPopupTweenProvider customTweenProvider
		{
			get
			{
				// Each read with a class name set creates a new provider instance; only the Type
				// lookup is cached.
				if (!string.IsNullOrEmpty(customTweenProviderClassName))
				{
					System.Type type;
					if (!customTweenCache.TryGetValue(customTweenProviderClassName, out type))
					{
						// Type.GetType needs a namespace-qualified name, and an assembly-qualified
						// one for types outside the calling assembly.
						type = System.Type.GetType(customTweenProviderClassName);
						customTweenCache[customTweenProviderClassName] = type;
					}

					if (type != null)
					{
						_customTweenProvider = Activator.CreateInstance(type) as IPopupTweenProvider;
						if (_customTweenProvider == null)
							Debug.LogError("Invalid custom tween provider class name - type exists but doesn't implements IPopupTweenProvider.");
					}
					else
						Debug.LogError("Invalid custom tween provider class name - type doesn't exists.");

				}

				// When the class name is empty this returns whatever was created on an earlier
				// read, or null.
				return _customTweenProvider;
			}
		}

		/// <summary>
		/// Reference to the popup manager.
		/// </summary>
		protected PopupManager popupManager { get; private set; }

		protected bool ignoreInput = false;

		public void ResetIgnoreInput()
		{
			ignoreInput = false;
		}

		/// <summary>
		/// A popup already holding a manager ignores a repeated Show, so it is registered only
		/// once.
		/// </summary>
		public virtual void Show(PopupManager popupManager, Popup parentPopup = null)
		{
			CheckCurrentState(PopupState.Showing, PopupState.Queued);

			if (this.popupManager != null)
				return;

			this.popupManager = popupManager;

			// Depth is set before the manager sees the popup, so panels are layered above the
			// manager's base before any show step runs.
			AdjustDepth();

			popupManager.ShowPopup(this, parentPopup);
		}

		[ContextMenu("Close")]
		public virtual void Close()
		{
			// Input is blocked at once, even when no manager is set.
			ignoreInput = true;

			if (popupManager != null)
			{
				// The field is cleared before ClosePopup, so a Close reached again from the close
				// callbacks finds no manager and returns.
				PopupManager tmp = popupManager;
				popupManager = null;
				tmp.ClosePopup(this);
			}
		}

		/// <summary>
		/// Called when the popup is ready to go.
		/// </summary>
		/// <param name="layer">The layer.</param>
		public virtual void Setup(int layer)
		{
		}

		public virtual void OnPrepareToShow()
		{
			// Input stays blocked from here until OnShowed.
			ignoreInput = true;

			CheckCurrentState(PopupState.Showed, PopupState.Queued);

			ChangeState(PopupState.Showing);

			if (onPrepareToShow != null)
				onPrepareToShow(this);
		}

		public virtual void OnQueued()
		{
			ignoreInput = true;

			CheckCurrentState(PopupState.Showing, PopupState.Hideing, PopupState.Closed);
			
			ChangeState(PopupState.Queued);

			if (onQueued != null)
				onQueued(this);
		}

		public virtual void OnShowed()
		{
			// This is the only step that turns input back on, apart from ResetIgnoreInput.
			ignoreInput = false;

			CheckCurrentState(PopupState.Showing);

			ChangeState(PopupState.Showed);

			// Escape is subscribed only while shown and removed in OnPrepareToHide; a popup closed
			// from Showed without that step keeps the handler.
			ApplicationUtils.onEscapeButtonClick += OnEscapeButton;

			if (onShowed != null)
				onShowed(this);
		}

		public virtual void OnPrepareToHide()
		{
			ignoreInput = true;
			
			CheckCurrentState(PopupState.Hideing, PopupState.Showed);
			
			ChangeState(PopupState.Hideing);

			ApplicationUtils.onEscapeButtonClick -= OnEscapeButton;

			if (onPrepareToHide != null)
				onPrepareToHide(this);
		}

		/// <summary>
		/// Hiding returns the popup to Queued so it can be shown again; no state check is done
		/// here.
		/// </summary>
		public virtual void OnHiden()
		{
			ChangeState(PopupState.Queued);

			if (onHiden != null)
				onHiden(this);
		}

		public virtual void OnPrepareToClose()
		{
			if (onPrepareToClose != null)
				onPrepareToClose(this);
		}

		protected virtual void OnClosed()
		{
			// Panels get their original depths back before the state changes, so a pooled instance
			// starts from the prefab values.
			ResetDepth();

			ChangeState(PopupState.Closed);

			if (onClosed != null)
				onClosed(this);
		}

		protected virtual void OnEscapeButton()
		{

		}

		/// <summary>
		/// Returns the popup priority. The lower the value, the higher the priority.
		/// The higher priority the popup has, the more chances are to show it on user's screen.
		/// For the same priorities - older popups are shown first.
		/// </summary>
		/// <value>The priority.</value>
		public virtual PopupPriority Priority
		{
			get
			{
				return PopupPriority.Normal;
			}
		}

		/// <summary>
		/// Returns true if this popup should be removed when parent popup is removed.
		/// </summary>
		/// <value><c>true</c> if deatach on parent close; otherwise, <c>false</c>.</value>
		public virtual bool DeatachOnParentClose
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Called when the popup needs to be deleted.
		/// </summary>
		public virtual void RemoveSelf()
		{
			// OnClosed runs before the object is pooled or destroyed, so onClosed listeners still
			// see a live object.
			OnClosed();

			PoolElement poolElement = GetComponent<PoolElement>();
			if (poolElement != null)
			{
				poolElement.ReturnToPool();
			}
			else
			{
				UnityEngine.Object.Destroy(this.gameObject);
			}
		}

		protected virtual void Awake()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void AdjustDepth()
		{
			if (popupManager == null)
				return;

			int baseDepth = popupManager.PopupBaseDepth;

			transform.VisitComponentInHierarchy<Component>(cPanel =>
			{
				if (cPanel is IPanel)
				{
					var panel = cPanel as IPanel;

					// Created lazily, and cleared in ResetDepth, so it only exists while depths
					// are shifted.
					if (adjustedPanelDepths == null)
						adjustedPanelDepths = new Dictionary<IPanel, int>();

					int originalDepth;

					// Only the first depth seen is kept, so calling this twice never stacks the
					// base: base 100 and panel depth 3 gives 103 both times, not 203.
					if (!adjustedPanelDepths.TryGetValue(panel, out originalDepth))
					{
						originalDepth = panel.depth;
						adjustedPanelDepths[panel] = originalDepth;
					}

					panel.depth = baseDepth + originalDepth;
				}
			});
		}

		Dictionary<IPanel, int> adjustedPanelDepths;

		protected virtual void ResetDepth()
		{
			if (adjustedPanelDepths == null)
				return;

			foreach (var pair in adjustedPanelDepths)
			{
				var panel = pair.Key;
				var depth = pair.Value;

				// Null-checked so that panels destroyed while shown are skipped.
				if (panel != null)
					panel.depth = depth;
			}

			adjustedPanelDepths = null;
		}

		protected virtual void OnDestroy()
		{
			// Only these four events are cleared; the prepare events keep their subscribers.
			onQueued = null;
			onShowed = null;
			onHiden = null;
			onClosed = null;
		}

		protected void ChangeState(PopupState newState)
		{
			popupState = newState;
		}

		[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
		void ChangeStateDebug(PopupState newState)
		{
			if (popupState == newState)
				throw new InvalidOperationException("This same state is set more than once.");
		}

		[System.Diagnostics.Conditional("VERBOSE_LOG")]
		void ChangeStateVerboseg(PopupState newState)
		{
		}

		[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
		protected void CheckCurrentState(PopupState nextState, params PopupState[] validStates)
		{
			var currentState = popupState;
			for (int i = 0, c = validStates.Length; i < c; ++i)
			{
				var validState = validStates[i];
				if (validState == currentState)
					return;
			}

			throw new InvalidOperationException(string.Format("Can't change state to '{0}' from current '{1}'", nextState, popupState));
		}

	}
}
