/*
 * Pairs a Unity Purchasing product with the Spil package of the same id, as built by
 * IAPManager.GetIAPPackage.
 */
namespace Stories
{
    using SpilGames.Unity.Helpers.IAPPackages;
    using UnityEngine.Purchasing;
	
    public class IAPPackage
    {
        public Product nativeShopProduct;
        public Package slotPackage;


        public IAPPackage(Product product, Package slotPackage)
        {
            this.nativeShopProduct   = product;
            this.slotPackage = slotPackage;
        }
    }
}
