// Stand-in for the OpenIAB plugin's data classes (namespace OnePF): Inventory, SkuDetails and
// Purchase, with the members the game's scripts read. The game reads Inventory._skuMap directly.
using System.Collections.Generic;

namespace OnePF
{
    public class Inventory
    {
        public Dictionary<string, SkuDetails> _skuMap = new Dictionary<string, SkuDetails>();
        internal Dictionary<string, Purchase> _purchaseMap = new Dictionary<string, Purchase>();

        /// <summary>The owned purchase of the SKU, or null.</summary>
        public Purchase GetPurchase(string sku)
        {
            Purchase purchase;
            return _purchaseMap.TryGetValue(sku, out purchase) ? purchase : null;
        }
    }

    public class SkuDetails
    {
        public string PriceValue { get; internal set; }
        public string CurrencyCode { get; internal set; }
    }

    public class Purchase
    {
        public string Sku { get; internal set; }
        public string DeveloperPayload { get; internal set; }
    }
}
