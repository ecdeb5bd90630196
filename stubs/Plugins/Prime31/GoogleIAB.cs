// Stand-in for Prime31's Google Play billing plug-in (GoogleIAB): answers unpaid; only a test may switch it to pay.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class GoogleIAB
    {
        // The store's listing: bits are priced by their count, every other SKU (song packages) alike.
        private static readonly Dictionary<string, string> sPrices = new Dictionary<string, string> {
            { "bits_100", "0.99" }, { "bits_150", "1.49" }, { "bits_300", "2.99" },
            { "bits_600", "5.99" }, { "bits_1000", "9.99" }
        };
        private const string OTHER_PRICE = "2.99";
        private const string CURRENCY = "USD";

        private static bool sStarted;
        private static bool sPaid;
        private static int sOrderCount;
        // Bought and not yet consumed, as the store keeps them.
        private static readonly List<GooglePurchase> sOwned = new List<GooglePurchase>();

        // For tests only: true makes purchaseProduct succeed as if paid; nothing in the game or the player calls it.
        public static void setTestPaid(bool paid)
        {
            sPaid = paid;
        }

        public static void init(string publicKey)
        {
            sStarted = true;
            Debug.Log("[Billing] init");
            GoogleIABManager.post(GoogleIABManager.onBillingSupported);
        }

        public static void queryInventory(string[] skus)
        {
            if (!sStarted)
            {
                GoogleIABManager.post(() => GoogleIABManager.onQueryInventoryFailed("billing not started"));
                return;
            }
            List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
            foreach (string sku in skus)
            {
                string price;
                if (!sPrices.TryGetValue(sku, out price))
                    price = OTHER_PRICE;
                infos.Add(new GoogleSkuInfo { productId = sku, price = "$" + price, priceCurrencyCode = CURRENCY });
            }
            List<GooglePurchase> owned = new List<GooglePurchase>(sOwned);
            GoogleIABManager.post(() => GoogleIABManager.onQueryInventorySucceeded(owned, infos));
        }

        public static void purchaseProduct(string sku)
        {
            if (!sStarted)
            {
                GoogleIABManager.post(() => GoogleIABManager.onPurchaseFailed("billing not started", 6));
                return;
            }
            if (!sPaid)
            {
                Debug.Log("[Billing] purchase of " + sku + " not paid");
                GoogleIABManager.post(() => GoogleIABManager.onPurchaseFailed("payment declined", 6));
                return;
            }
            sOrderCount++;
            GooglePurchase purchase = new GooglePurchase {
                productId = sku,
                orderId = "TEST." + DateTime.UtcNow.Ticks + "." + sOrderCount
            };
            sOwned.Add(purchase);
            Debug.Log("[Billing] purchased " + sku + " " + purchase.orderId);
            GoogleIABManager.post(() => GoogleIABManager.onPurchaseSucceeded(purchase));
        }

        public static void consumeProduct(string sku)
        {
            sOwned.RemoveAll(p => p.productId == sku);
        }
    }
}
