/*
 * Builds PopupManager, PopupFactory and PopupManagerSetup on one GameObject that stays inactive
 * until its fields are set, so the components wake already configured. A SoundManager is created
 * first. Two prefabs are registered by name. Popups are created by the factory and shown through
 * the manager, and frames are stepped so the 0.1 s move-in and move-out finish.
 */
using System;
using System.Collections.Generic;
using AppTemplateMaxi;
using GarraVel;
using Stories;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Stories.Tests.Media
{
	public class PopupTests : EngineTest
	{
		/// <summary>A popup that asks to be shown before the others.</summary>
		public class UrgentPopup : GameExitPopup
		{
			/// <summary>
			/// High priority lets this popup go ahead of normal popups that are already queued.
			/// </summary>
			public override PopupPriority Priority { get { return PopupPriority.High; } }
		}

		readonly PopupFactory factory;
		readonly PopupManager manager;

		public PopupTests()
		{
			MediaScene.Sounds();
			var layer = new GameObject("PopupsLayer", typeof(RectTransform));
			var go = new GameObject("Popups");
			go.SetActive(false);
			manager = go.AddComponent<PopupManager>();
			factory = go.AddComponent<PopupFactory>();
			var setup = go.AddComponent<PopupManagerSetup>();
			manager.popupsLayer = layer;
			setup.popupMoveInCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			setup.popupMoveOutCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			// Linear 0.1 s moves finish within the 10 to 20 frames the tests run.
			setup.popupMoveInDuration = setup.popupMoveOutDuration = 0.1f;
			factory.popupPrefabs = new List<PopupFactory.StringGameObjectPair>
			{
				Prefab<GameExitPopup>("GameExitPopup"),
				Prefab<UrgentPopup>("UrgentPopup"),
			};
			go.SetActive(true);
		}

		/// <summary>A popup prefab with its close button.</summary>
		static PopupFactory.StringGameObjectPair Prefab<T>(string name) where T : Popup
		{
			var prefab = new GameObject(name, typeof(RectTransform), typeof(T));
			// Each prefab gets a close button as a child, which Open and ClickClose find with
			// GetComponentInChildren.
			new GameObject("CloseButton", typeof(RectTransform), typeof(Button)).transform.SetParent(prefab.transform, false);
			return new PopupFactory.StringGameObjectPair { Key = name, Value = prefab };
		}

		/// <summary>Creates and shows a popup as the game does, wiring its close button as the prefab does.</summary>
		GameExitPopup Open(string name)
		{
			var popup = (GameExitPopup)factory.Create(name);
			// A prefab built in code has no wired button, so the cancel listener is added here.
			popup.GetComponentInChildren<Button>(true).onClick.AddListener(popup.OnCancel);
			popup.Show(manager);
			return popup;
		}

		static void ClickClose(Popup popup)
		{
			// ExecuteEvents.Click runs the button's onClick the way a pointer click would.
			ExecuteEvents.Click(popup.GetComponentInChildren<Button>().gameObject);
		}

		[Fact]
		public void PopupOpensAndClosesByItsCloseButton()
		{
			var popup = Open("GameExitPopup");
			EngineHost.Run(10);

			Assert.Same(popup, manager.CurrentPopup);
			Assert.Equal(PopupState.Showed, popup.popupState);
			Assert.True(popup.gameObject.activeInHierarchy);

			ClickClose(popup);
			EngineHost.Run(10);

			Assert.Null(manager.CurrentPopup);
			// Unity's overloaded == reports a destroyed object as null, which shows that the
			// closed popup was destroyed.
			Assert.True(popup == null);
			Assert.Empty(manager.GetAllOpenedPopups());
		}

		[Fact]
		public void PopupsQueueByPriorityThenArrival()
		{
			var first = Open("GameExitPopup");
			var second = Open("GameExitPopup");
			// The urgent popup arrives last but is shown first. The two normal popups stay queued
			// in the order they arrived.
			var urgent = Open("UrgentPopup");
			EngineHost.Run(20);

			Assert.Same(urgent, manager.CurrentPopup);
			Assert.Equal(PopupState.Queued, first.popupState);
			Assert.Equal(PopupState.Queued, second.popupState);

			ClickClose(urgent);
			EngineHost.Run(20);
			Assert.Same(first, manager.CurrentPopup);

			ClickClose(first);
			EngineHost.Run(20);
			Assert.Same(second, manager.CurrentPopup);
			Assert.Equal(PopupState.Showed, second.popupState);
		}

		[Fact]
		public void UnknownPopupNameThrows()
		{
			// The factory throws a plain Exception for an unknown name, and Assert.Throws matches
			// that exact type.
			Assert.Throws<Exception>(() => factory.Create("NoSuchPopup"));
		}
	}
}
