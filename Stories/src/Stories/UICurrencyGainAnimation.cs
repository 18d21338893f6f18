using System;
using System.Collections;
using AppTemplateMaxi;
using GarraVel;
using UnityEngine;
using Event = GarraVel.Event;

namespace Stories
{
    /// <summary>
    /// Counts a currency gain down over a short time with the frames. A popup diamond gain moves
    /// the diamond counter from the balance before the gain to the wallet's balance and ends with
    /// POPUP_DIAMOND_ANIMATION_COMPLETE; a contextual currency gain reports what is still to count
    /// in CONTEXTUAL_CURRENCY_COUNT and ends with CONTEXTUAL_CURRENCY_COUNT_COMPLETE.
    /// </summary>
    public class UICurrencyGainAnimation : MonoBehaviour
    {
        private const float COUNT_DURATION = 0.5f;

        public ComponentsProvider componentsProvider;

        protected IEventDispatcher eventDispatcher;

        private void Awake()
        {
            eventDispatcher = componentsProvider.components.TryGet<IEventDispatcher>();
            eventDispatcher.Register("START_POPUP_DIAMOND_ANIMATION", OnStartDiamondAnimation);
            eventDispatcher.Register("START_POPUP_DIAMOND_ANIMATION_2", OnStartDiamondAnimation);
            eventDispatcher.Register("START_CONTEXTUAL_CURRENCY_ANIMATION", OnStartContextualCurrencyAnimation);
        }

        private void OnStartDiamondAnimation(Event e)
        {
            PlayerWallet wallet = componentsProvider.components.TryGet<PlayerWallet>();
            StartCoroutine(Count((e as GameplayUIEvent).parameter,
                left => eventDispatcher.Dispatch(new DiamondsEvent("DIAMONDS_UPDATED", 0, wallet.diamonds - left)),
                "POPUP_DIAMOND_ANIMATION_COMPLETE"));
        }

        private void OnStartContextualCurrencyAnimation(Event e)
        {
            StartCoroutine(Count((e as GameplayUIEvent).contextualCurrencyValue,
                left => eventDispatcher.Dispatch(new GameplayUIEvent("CONTEXTUAL_CURRENCY_COUNT", left)),
                "CONTEXTUAL_CURRENCY_COUNT_COMPLETE"));
        }

        private IEnumerator Count(int amount, Action<int> onStep, string completeEvent)
        {
            for (float time = 0f; time < COUNT_DURATION; time += Time.deltaTime)
            {
                onStep(amount - (int)(amount * time / COUNT_DURATION));
                yield return null;
            }
            onStep(0);
            eventDispatcher.Dispatch(completeEvent);
        }

        private void OnDestroy()
        {
            eventDispatcher.Unregister("START_POPUP_DIAMOND_ANIMATION", OnStartDiamondAnimation);
            eventDispatcher.Unregister("START_POPUP_DIAMOND_ANIMATION_2", OnStartDiamondAnimation);
            eventDispatcher.Unregister("START_CONTEXTUAL_CURRENCY_ANIMATION", OnStartContextualCurrencyAnimation);
        }
    }
}
