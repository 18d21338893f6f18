using System;
using System.Collections.Generic;
using GarraVel;
using UnityEngine;

using IEventDispatcher = GarraVel.IEventDispatcher;
using Event = GarraVel.Event;
using BranoVex.Unity;

namespace Stories
{
	
	/// <summary>
	/// This class contains the main chunk of logic responsible for displaying the animation of the game token. 
	/// Created and destroyed on every Gameplay scene initialization. The message from the tokens in the dialog is sent to
	/// this class.
	/// </summary>
	public class UITokenAwardsAnimationManager : MonoBehaviour
	{
		/// <summary>
		/// Components provider
		/// </summary>
		public AppTemplateMaxi.ComponentsProvider componentsProvider;
		
		/// <summary>
		/// The prefab of animation UI element
		/// </summary>
		public GameObject awardAnimationPrefab;
		
		/// <summary>
		/// Event hub
		/// </summary>
		protected IEventDispatcher eventDispatcher;
		
		/// <summary>
		/// Game config instance
		/// </summary>
		protected GameConfig gameConfig;
		
		/// <summary>
		/// The UI element of currently playing animation
		/// </summary>
		protected UITokenAwardAnimation awardAnimation;
		
		/// <summary>
		/// Delay between token animations in case of multiple character tokens
		/// </summary>
		public float delayBetweenTokens = 0.5f;
		
		/// <summary>
		/// GarraVel object pool using for reusing the animation instances
		/// </summary>
		public GarraVel.Pool tokenPool;

		/// <summary>
		/// List of tokens to be animated in case of multiple Token Awarded messages
		/// </summary>
		private List<GameObject> activeTokens;

		protected GameConfigBookDefinition _bookConfig;

		/// <summary>
		/// Getter for Book Config
		/// </summary>
		protected GameConfigBookDefinition bookConfig
		{
			get
			{
				if (_bookConfig != null) return _bookConfig;
				_bookConfig = componentsProvider.components.Get<GameConfigBookDefinition>();
				return _bookConfig;
			}
		}

		private void Awake()
		{
			eventDispatcher = componentsProvider.components.Get<IEventDispatcher>();
			eventDispatcher.Register("TOKEN_CLAIMED", OnTokenClaimed);

			activeTokens = new List<GameObject>();
		}

		/// <summary>
		/// Token Awarded event handler
		/// </summary>
		/// <param name="tokenEvent">The token event</param>
		private void OnTokenClaimed(Event tokenEvent)
		{
			TokenEvent tokenEventProcessed = tokenEvent as TokenEvent;

			// Get the name of the token (removing the index part from the id)
			int index = tokenEventProcessed.tokenId.LastIndexOf("_");
			if (index == -1)
			{
				Debug.LogError("Invalid Character Token name: " + tokenEventProcessed.tokenId);
				return;
			}
			// The suffix after the last underscore is dropped: "12_001a_3" gives "12_001a".
			string tokenName = tokenEventProcessed.tokenId.Substring(0, index); // Eg. 12_001a
			
			GameConfigBookToken tokenDefinition = bookConfig.GetToken(tokenName);
			bool isCharacterMet = tokenEventProcessed.isCharacterMet;
			RectTransform tokenAnchor = tokenEventProcessed.tokenAnchor;

			// Tokens with no definition or no anchor are dropped silently.
			if (tokenDefinition != null && tokenAnchor != null)
				ShowTokenAnimation(tokenDefinition, isCharacterMet, tokenAnchor);
		}
		
		/// <summary>
		/// Sets up the token animation
		/// </summary>
		/// <param name="token">The token definition</param>
		/// <param name="isCharacterMet">If character is met</param>
		/// <param name="tokenAnchor">The token anchor</param>
		protected void ShowTokenAnimation(
			GameConfigBookToken token, bool isCharacterMet, RectTransform tokenAnchor)
		{
			GameObject animGameObject = tokenPool.PopInstance(awardAnimationPrefab, transform, true, false);
			awardAnimation = animGameObject.GetComponent<UITokenAwardAnimation>();
			awardAnimation.onComplete += OnAnimationComplete;
			
			activeTokens.Add(animGameObject);
			
			awardAnimation.gameObject.SetActive(true);

			UITokenColor color = UITokenColor.GREY;
			
			if (isCharacterMet)
			{
				awardAnimation.SetName(Zallezo.GetString(
					bookConfig.bookId.ToUpper().Replace("BOOK", "Book") + "_" + token.characterName,
					token.characterName));
				
				// On a parse failure the colour stays GREY.
				try
				{
					color = (UITokenColor) Enum.Parse(typeof(UITokenColor), token.tokenColor);
				}
				catch
				{
					Debug.LogError("Invalid color setup of token " + token.tokenItemName + ". Using Blue variant");
				}
			}
			else
			{
				awardAnimation.SetName(Zallezo.GetString(
					LocalizationKeys.GAMEPLAY_TOKEN_UNKNOW.ToString(), LocalizationKeys.GAMEPLAY_TOKEN_UNKNOW.ToString()));
			}
			
			awardAnimation.SetTokenColor(color);
			awardAnimation.SetAnchor(tokenAnchor);

			// Each token playing at once starts delayBetweenTokens after the previous one: the
			// third token waits 2 × 0.5 = 1 s.
			awardAnimation.Show((activeTokens.Count - 1) * delayBetweenTokens);
		}

		
		/// <summary>
		/// Animation completion callback - returning the animation instance to the pool and removing from the queue
		/// </summary>
		/// <param name="animation">The animation instance</param>
		protected void OnAnimationComplete(UITokenAwardAnimation animation)
		{
			activeTokens.Remove(animation.gameObject);

			// Clears every subscriber before the instance goes back to the pool, so a reused
			// instance never calls this handler twice.
			animation.onComplete = null;
			
			tokenPool.PushInstance(awardAnimationPrefab, animation.gameObject);
		}

		/// <summary>
		/// Cleanup on destruction
		/// </summary>
		private void OnDestroy()
		{
			// Only the last started animation is cleared; other active tokens keep their delayed
			// steps.
			if (awardAnimation != null)
				awardAnimation.Clear();

			eventDispatcher.Unregister("TOKEN_CLAIMED", OnTokenClaimed);
		}
		
	}
	
}
