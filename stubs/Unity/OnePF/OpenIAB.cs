// Stand-in for the OpenIAB billing plugin (namespace OnePF): OpenIAB, OpenIAB_Android and Options,
// the members the game's scripts call. Billing is a paid service, so this stand-in answers UNPAID:
// a purchase ends in purchaseFailedEvent and gives nothing, unless a test's own call has marked
// that SKU paid (OpenIAB.MarkPaid, one purchase per call). The inventory query answers with the
// details of the SKUs the game mapped, priced DefaultPriceValue DefaultCurrencyCode ("1" USD) or
// as a test's own call set (OpenIAB.SetPrice), and with the purchases made here and not yet
// consumed (none at start). Every event fires at once, inside the call.
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
    public class Options
    {
        /// <summary>Store name to the store's public key.</summary>
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }

    public static class OpenIAB
    {
        public const string DefaultPriceValue = "1";
        public const string DefaultCurrencyCode = "USD";

        static readonly Dictionary<string, string> skuMap = new Dictionary<string, string>();
        static readonly Dictionary<string, SkuDetails> prices = new Dictionary<string, SkuDetails>();
        static readonly Dictionary<string, int> paid = new Dictionary<string, int>();
        static readonly Dictionary<string, Purchase> owned = new Dictionary<string, Purchase>();

        public static void mapSku(string sku, string storeName, string storeSku)
        {
            skuMap[sku] = storeSku;
        }

        public static void init(Options options)
        {
            Debug.Log("OpenIAB: init, " + skuMap.Count + " SKUs mapped");
            OpenIABEventManager.Fire_billingSupported();
        }

        public static void queryInventory(string[] skus)
        {
            Inventory inventory = new Inventory();
            foreach (string sku in skus)
            {
                if (!skuMap.ContainsKey(sku)) continue;
                SkuDetails details;
                if (!prices.TryGetValue(sku, out details))
                    details = new SkuDetails { PriceValue = DefaultPriceValue, CurrencyCode = DefaultCurrencyCode };
                inventory._skuMap[sku] = details;
                Purchase purchase;
                if (owned.TryGetValue(sku, out purchase)) inventory._purchaseMap[sku] = purchase;
            }
            OpenIABEventManager.Fire_queryInventorySucceeded(inventory);
        }

        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            int payments;
            if (!skuMap.ContainsKey(sku) || !paid.TryGetValue(sku, out payments) || payments == 0)
            {
                Debug.Log("OpenIAB: purchase of " + sku + " not paid");
                OpenIABEventManager.Fire_purchaseFailed(6, "Purchase of " + sku + " was not paid");
                return;
            }
            paid[sku] = payments - 1;
            Purchase purchase = new Purchase { Sku = sku, DeveloperPayload = developerPayload };
            owned[sku] = purchase;
            Debug.Log("OpenIAB: purchase of " + sku + " succeeded");
            OpenIABEventManager.Fire_purchaseSucceeded(purchase);
        }

        public static void consumeProduct(Purchase purchase)
        {
            if (!owned.Remove(purchase.Sku))
            {
                OpenIABEventManager.Fire_consumePurchaseFailed("Item not owned: " + purchase.Sku);
                return;
            }
            OpenIABEventManager.Fire_consumePurchaseSucceeded(purchase);
        }

        /// <summary>For tests only: pays for one purchase of the SKU.</summary>
        public static void MarkPaid(string sku)
        {
            int payments;
            paid.TryGetValue(sku, out payments);
            paid[sku] = payments + 1;
        }

        /// <summary>For tests only: the price the inventory query reports for the SKU.</summary>
        public static void SetPrice(string sku, string priceValue, string currencyCode)
        {
            prices[sku] = new SkuDetails { PriceValue = priceValue, CurrencyCode = currencyCode };
        }
    }
}
