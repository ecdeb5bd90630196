// Stand-in for Prime31's GoogleIABManager: raises the billing events on the next frame, as the store's answers arrive.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class GoogleIABManager : MonoBehaviour
    {
        public static event Action billingSupportedEvent;
        /// <summary>
        /// Never raised in this stub, which always reports billing as supported, while the real
        /// manager raises it when the device cannot bill.
        /// </summary>
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;

        private static GoogleIABManager sInstance;
        private static readonly Queue<Action> sPending = new Queue<Action>();

        internal static void post(Action answer)
        {
            if (sInstance == null)
            {
                GameObject go = new GameObject("GoogleIABManager");
                sInstance = go.AddComponent<GoogleIABManager>();
                DontDestroyOnLoad(go);
            }
            sPending.Enqueue(answer);
        }

        void Update()
        {
            int n = sPending.Count;
            for (int i = 0; i < n; i++)
                sPending.Dequeue()();
        }

        internal static void onBillingSupported()
        {
            if (billingSupportedEvent != null) billingSupportedEvent();
        }

        internal static void onQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
        }

        internal static void onQueryInventoryFailed(string error)
        {
            if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error);
        }

        internal static void onPurchaseSucceeded(GooglePurchase purchase)
        {
            if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
        }

        internal static void onPurchaseFailed(string error, int response)
        {
            if (purchaseFailedEvent != null) purchaseFailedEvent(error, response);
        }
    }
}
