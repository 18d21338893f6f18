/*
 * Shows the bottom HUD on click and hides it again, and toggles it from story events. Awake
 * fetches the event dispatcher, Start registers for SHOW_UI_BOX and CONTINUE_STORY, and OnDestroy
 * unregisters both. A click plays the click tweens in and schedules them to play out after 2
 * seconds. Later clicks restart that timer, and delayedData stays set until the first tween's out
 * animation completes.
 */
using AppTemplateMaxi;
using GarraVel;
using System;
using UnityEngine;

namespace Stories
{
	public class UIGameplayBottomHUD : MonoBehaviour
	{
		public ComponentsProvider componentsProvider;

		public TweenBase[] clickTweens;

		protected IEventDispatcher eventDispatcher;

		protected Sequence delayedData;

		protected ulong delayedDataToken;

		private void Awake()
		{
			eventDispatcher = componentsProvider.components.TryGet<IEventDispatcher>();
		}

		private void Start()
		{
			TweenBase[] array = clickTweens;
			foreach (TweenBase t in array)
			{
				t.Reset();
			}
			eventDispatcher.Register("SHOW_UI_BOX", OnBoxShown);
			eventDispatcher.Register("CONTINUE_STORY", OnContinueStory);
		}

		private void OnContinueStory(GarraVel.Event obj)
		{
			if (!base.gameObject.activeSelf)
			{
				base.gameObject.SetActive(true);
			}
		}

		private void OnBoxShown(GarraVel.Event obj)
		{
			UIBoxEvent uIBoxEvent = obj as UIBoxEvent;
			// The HUD is hidden while a box offers more than one dialog option; CONTINUE_STORY
			// shows it again.
			if (uIBoxEvent.dialogOptions.Count > 1)
			{
				base.gameObject.SetActive(false);
			}
		}

		public void OnBottomClicked()
		{
			// A null delayedData means the tweens are not showing, so only stopped ones are played
			// in; otherwise the pending hide is aborted so the 2-second timer restarts from this
			// click.
			if (delayedData == null)
			{
				TweenBase[] array = clickTweens;
				foreach (TweenBase t in array)
				{
					if (t.currentState == TweenBase.TweenState.STOPPED)
					{
						t.StartIn();
					}
				}
			}
			else
			{
				delayedData.Abort(delayedDataToken);
			}
			delayedData = Delayed.Call(2f, OnAutoHideTopBar, null);
			delayedDataToken = delayedData.token;
		}

		private void OnAutoHideTopBar()
		{
			if ((bool)this)
			{
				TweenBase[] array = clickTweens;
				foreach (TweenBase tweenBase in array)
				{
					tweenBase.StartOut();
				}
				// Only the first tween's completion clears delayedData, so the next click plays
				// the tweens in again; the handler then removes itself.
				if (clickTweens.Length > 0)
				{
					clickTweens[0].onComplete = (Action)delegate
					{
						delayedData = null;
						clickTweens[0].onComplete = null;
					};
				}
			}
		}

		private void OnDestroy()
		{
			if (delayedData != null)
			{
				delayedData.Abort(delayedDataToken);
			}
			eventDispatcher.Unregister("CONTINUE_STORY", OnContinueStory);
			eventDispatcher.Unregister("SHOW_UI_BOX", OnBoxShown);
		}
	}
}
