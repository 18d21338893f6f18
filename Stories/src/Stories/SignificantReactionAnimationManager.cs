/*
 * Listens for "SHOW_SIGNIFICANT_REACTION" events and plays them one at a time on a single shared
 * popup, as either a narrator message or a character reaction with a name and an icon. Awake
 * subscribes to the popup's onComplete and to the dispatcher. Each incoming event is checked, then
 * shown at once if the popup is idle, or parked in a queue if the popup is animating. When a popup
 * ends, OnAnimationComplete plays the next narrator entry first, otherwise one character entry,
 * and hides the popup once both queues are empty. Config and asset lookups are fetched lazily
 * through componentsProvider and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarraVel;

using UnityEngine;

using IEventDispatcher = GarraVel.IEventDispatcher;
using Event = GarraVel.Event;

namespace Stories
{
	
	public class SignificantReactionAnimationManager : MonoBehaviour
	{
		/// <summary>
		/// Holds a character reaction until the popup is free; reaction later goes to
		/// SetReactionText and customizationKey becomes part of the icon asset name.
		/// </summary>
		protected class ReactionData
		{
			public string reaction;
			public string customizationKey;
			
			public ReactionData(string reaction, string customization)
			{
				this.reaction = reaction;
				this.customizationKey = customization;
			}
		}
		
		public AppTemplateMaxi.ComponentsProvider componentsProvider;
		public UISignificantReactionAnimation significantReactionAnimation;

		protected IEventDispatcher eventDispatcher;
		protected GameplayLoadedAssetsProvider _assetProvider;

		protected GameplayLoadedAssetsProvider assetProvider
		{
			get
			{
				// The value is cached only once Get returns non-null, so a null result is looked
				// up again on the next access; the two getters below follow the same rule.
				if (_assetProvider != null) return _assetProvider;
				_assetProvider = componentsProvider.components.Get<GameplayLoadedAssetsProvider>();
				return _assetProvider;
			}
		}
		protected GameConfigBookDefinition _bookConfig;
		protected GameConfigBookDefinition bookConfig
		{
			get
			{
				if (_bookConfig != null) return _bookConfig;
				_bookConfig = componentsProvider.components.Get<GameConfigBookDefinition>();
				return _bookConfig;
			}
		}
		
		protected GameConfig _gameConfig;
		protected GameConfig GameConfig
		{
			get
			{
				if (_gameConfig != null) return _gameConfig;
				_gameConfig = componentsProvider.components.Get<GameConfig>();
				return _gameConfig;
			}
		}

		/// <summary>
		/// Keyed by character, so a character can have only one queued reaction. Queuing a second
		/// reaction for a character already in the queue replaces the queued one.
		/// </summary>
		protected Dictionary<ArticyCharacter, ReactionData> animationQueue
			= new Dictionary<ArticyCharacter, ReactionData>();

		/// <summary>
		/// First-in, first-out list of narrator key and parameter pairs; unlike animationQueue,
		/// repeated entries are all kept and played in arrival order.
		/// </summary>
		private Queue<KeyValuePair<string, string>> narratorQueue
			= new Queue<KeyValuePair<string, string>>();

		private void Awake()
		{
			// Subscribing before anything is shown means OnAnimationComplete hears the end of
			// every popup, which is what drains the queues.
			significantReactionAnimation.onComplete += OnAnimationComplete;
			
			eventDispatcher = componentsProvider.components.Get<IEventDispatcher>();
			eventDispatcher.Register("SHOW_SIGNIFICANT_REACTION", OnSignificantReactionShow);

			// The popup starts hidden and is switched on only when something is about to play.
			significantReactionAnimation.gameObject.SetActive(false);
			
		}

		private void OnSignificantReactionShow(Event obj)
		{
			var significantReactionEvent = obj as SignificantReactionEvent;

			if (significantReactionEvent.character == null)
			{
				Debug.LogError("Invalid character for significant reaction");
				return;
			}
			
			// Character reactions need a real reaction key, so "SIGNIFICANT_NONE" or an empty
			// value drops the event; narrator events skip this check because they use narratorKey
			// and narratorValue instead.
			if (significantReactionEvent.character.cType != CharacterType.NARRATOR)
			{
				if (significantReactionEvent.reaction == "SIGNIFICANT_NONE" || string.IsNullOrEmpty(significantReactionEvent.reaction))
				{
					Debug.LogError("Invalid character reaction for NON narrator: " + significantReactionEvent.reaction);
					return;
				}
			}
			
			if (significantReactionEvent.character.cType == CharacterType.NARRATOR)
			{
				ShowNarratorAnimation(significantReactionEvent.narratorKey, significantReactionEvent.narratorValue);
			}
			else
			{
				ShowReactionAnimation(
					significantReactionEvent.character,
					significantReactionEvent.reaction,
					significantReactionEvent.customizationKey);
			}
		}

		/// <summary>
		/// Narrator popups that arrive during another popup wait in their own queue and play
		/// before queued character reactions.
		/// </summary>
		private void ShowNarratorAnimation(string narratorKey, string narratorValue)
		{
			// Only one popup plays at a time; a request that arrives mid-animation waits here and
			// is replayed from OnAnimationComplete.
			if (significantReactionAnimation.isAnimating)
			{
				narratorQueue.Enqueue(new KeyValuePair<string, string>(narratorKey, narratorValue));
				return;
			}

			// Switched on again here because OnAnimationComplete deactivates the popup whenever
			// nothing is left to play.
			significantReactionAnimation.gameObject.SetActive(true);
			
			significantReactionAnimation.SetNarratorText(narratorKey, narratorValue);
			significantReactionAnimation.SetWaitDuration(GameConfig.IS_SIGNIFICANT_DURATION);
			significantReactionAnimation.Show();
		}

		protected void ShowReactionAnimation(
			ArticyCharacter character, string reaction, string customizationKey = "")
		{
			if (significantReactionAnimation.isAnimating)
			{
				animationQueue[character] = new ReactionData(reaction, customizationKey);

				return;
			}
			
			significantReactionAnimation.gameObject.SetActive(true);

			// The display name is looked up under bookPrefix plus nameLocKey, and that same string
			// is passed as both arguments of GetString.
			significantReactionAnimation.SetReactionText(
				BranoVex.Unity.Zallezo.GetString(
					character.bookPrefix + character.nameLocKey,
					character.bookPrefix + character.nameLocKey),
				reaction);
			
			// The icon asset name is the default name with spaces removed, then customizationKey,
			// then "Reaction"; for example "Red Fox" with key "B" gives "RedFoxBReaction", and the
			// default empty key gives "RedFoxReaction".
			significantReactionAnimation.SetIcon(
				assetProvider.GetObject<GameObject>(
				    character.characterDefaultName.Replace(" ", string.Empty) + customizationKey + "Reaction"));
			
			significantReactionAnimation.SetWaitDuration(GameConfig.IS_SIGNIFICANT_DURATION);
			significantReactionAnimation.Show();
		}

		protected void OnAnimationComplete()
		{
			
			// Narrator entries take priority: every queued narrator popup plays, one per
			// completion, before any queued character reaction.
			if (narratorQueue.Count > 0)
			{
				var narrator = narratorQueue.Dequeue();
				ShowNarratorAnimation(narrator.Key, narrator.Value);
			}
			else if (animationQueue.Count > 0)
			{
				// The popup clears isAnimating before raising onComplete, so this call shows the
				// reaction at once instead of re-queuing it; the entry is removed only after it
				// has been handed over.
				var pair = animationQueue.First();

				ShowReactionAnimation(pair.Key, pair.Value.reaction, pair.Value.customizationKey);

				animationQueue.Remove(pair.Key);
			}			
			else
				significantReactionAnimation.gameObject.SetActive(false);

		}
		
		private void OnDestroy()
		{
			// Mirrors the registration in Awake so the dispatcher keeps no handler pointing at a
			// destroyed component.
			eventDispatcher.Unregister("SHOW_SIGNIFICANT_REACTION", OnSignificantReactionShow);
		}
		
	}
	
}
