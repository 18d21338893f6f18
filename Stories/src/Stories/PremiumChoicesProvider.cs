/*
 * Answers price and affordability questions for premium choices by combining the shop price, the
 * player's inventory and the wallet's diamonds. Init must run first, since every method uses the
 * components it fetches.
 */
using GarraVel;

namespace Stories
{
    public class PremiumChoicesProvider
    {
        protected GameComponents gameComponents;
        protected PlayerInventory playerInventory;
        protected StoriesShop storiesShop;
        protected PlayerWallet playerWallet;

        public PremiumChoicesProvider() { }

        public void Init(GameComponents gameComponents)
        {
            this.gameComponents = gameComponents;
            this.playerInventory = gameComponents.TryGet<PlayerInventory>();
            this.storiesShop = gameComponents.TryGet<StoriesShop>();
            this.playerWallet = gameComponents.TryGet<PlayerWallet>();
        }

        public bool IsPremiumChoiceValid(string choiceName)
        {

            // A negative price from the shop marks the choice as unknown; zero or more counts as
            // valid.
            return storiesShop.GetItemPrice (choiceName) >= 0 ;
        }

        public int GetPremiumChoicePrice(string choiceName)
        {
            // if the player doesn't have the item, the current cost is returned
			if (!playerInventory.IsPremiumChoiceAvaiable(choiceName))
                return storiesShop.GetItemPrice(choiceName);
            
			// else we return zero to indicate he has the item for free
			else
                return 0;
        }

        public bool CanAffordPremiumChoce(string choiceName)
        {
            // Uses the effective price, so an owned choice costs 0 and passes whenever diamonds
            // are zero or more.
            return playerWallet.diamonds >= GetPremiumChoicePrice(choiceName);
        }

        /// <summary>
        /// The purchase goes through the shop with the item-bought reason; price and wallet checks
        /// are not repeated here.
        /// </summary>
        public void BuyPremiumChoice(string choiceName, string reasonDetails, string location)
        {
            storiesShop.BuyItem (choiceName,
                StoriesShop.BundleBoughtReason.ItemBought,
                reasonDetails,
                location
            );
        }
    }
}
