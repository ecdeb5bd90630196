/*
 * Wraps Google Play in-app billing through Prime31's GoogleIAB: SetUp hooks the billing events,
 * StartShop builds the SKU list and starts billing, and the billing-supported event leads straight
 * into an inventory query. Purchases and queries share one pending callback, onPurchaseResult, and
 * one _currentAction flag, so only one runs at a time, and a finished purchase is continued as an
 * inventory query. Owned products reported by a query are recorded in the save data once per SKU
 * and order ID, and currency and known package SKUs are consumed. PurchaseItemInternal is
 * separate, buying premium, double experience or avatar items with in-game Bits or Frags.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Prime31;


/// <summary>
/// Handle payments
/// </summary>
public class CShopMgr {

	#region Item enums

	#region SKUs

	// packages
	public const string PACKAGE_1 = "package_1";
	public const string PACKAGE_2 = "package_2";
	public const string PACKAGE_3 = "package_3";
	public const string PACKAGE_4 = "package_4";
	public const string PACKAGE_5 = "package_5";
	public const string PACKAGE_6 = "package_6";
	public const string PACKAGE_7 = "package_7";

	public const string BITS_100 = "bits_100";
	public const string BITS_150 = "bits_150";
	public const string BITS_300 = "bits_300";
	public const string BITS_600 = "bits_600";
	public const string BITS_1000 = "bits_1000";



	#endregion

	#endregion

	#region Google Play

	#endregion

	#region Initializations

	#region Data

	#region BIT (In game currency)

	/// <summary>
	/// Maps a currency SKU to its Bit amount, e.g. BITS_600 gives 600; any other string, including
	/// package SKUs and null, falls to default and gives 0.
	/// </summary>
	public static int SkuToBitCount(string sku) {
		switch (sku) {
			case BITS_100:
				return 100;
			case BITS_150:
				return 150;
			case BITS_300:
				return 300;
			case BITS_600:
				return 600;
			case BITS_1000:
				return 1000;
			default:
				return 0;
		}
	}

	/// <summary>
	/// SKUs passed to inventory queries; StartShop replaces this with the four currency SKUs
	/// followed by the shop package SKUs.
	/// </summary>
	public string[] SKUS = {
		BITS_100,
		BITS_300,		
		BITS_600,
		BITS_1000
	};

	#endregion

	public class SKUItem {
		public string sku;
		public string price;
		public string currency;

	}

	/// <summary>
	/// Receives the SKUs newly recorded and whether the operation succeeded; failure paths pass
	/// null as the list.
	/// </summary>
	public delegate void OnResult(List<string> sku, bool succed);

	/// <summary>
	/// Price details from the last successful inventory query, keyed by SKU and rebuilt from
	/// scratch on each success.
	/// </summary>
	private Dictionary<string, SKUItem> SKUItems = new Dictionary<string, SKUItem>();

	/// <summary>
	/// Pending callback shared by purchases and queries; the result handlers call it and then clear
	/// it so it fires once per operation.
	/// </summary>
	private OnResult onPurchaseResult = null;

	/// <summary>
	/// Returns null for null, empty or unknown SKUs, which includes any SKU before an inventory
	/// query has succeeded.
	/// </summary>
	public SKUItem GetSKUDetailBySKU(string skuid)
	{
		if (!string.IsNullOrEmpty(skuid) && SKUItems.ContainsKey(skuid))
			return SKUItems[skuid];
		return null;
	}

	/// <summary>
	/// Removing each handler before adding it means repeated SetUp calls leave one subscription, so
	/// billing callbacks are not handled twice.
	/// </summary>
	public void SetUp()
	{
		GoogleIABManager.billingSupportedEvent -= gpBillingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= gpBillingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= gpQueryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= gpQueryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent -= gpPurchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= gpPurchaseFailedEvent;

		GoogleIABManager.billingSupportedEvent += gpBillingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += gpBillingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += gpQueryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += gpQueryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent += gpPurchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += gpPurchaseFailedEvent;
	}

	/// <summary>
	/// The array is sized 4 plus the shop package count; with 3 packages it holds 7 SKUs, packages
	/// at indexes 4 to 6. Billing readiness arrives later through the supported or not-supported
	/// event.
	/// </summary>
	public void StartShop(OnResult check)
	{
		List<CSongPackageList.CSongPackageData> packs = CSongPackageList.g_packageList.shopPackages;
		SKUS = new string[4 + packs.Count];

		SKUS[0] = BITS_100;
		SKUS[1] = BITS_300;
		SKUS[2] = BITS_600;
		SKUS[3] = BITS_1000;

		for(int i = 4 ;i < SKUS.Length;i ++ ) {
			SKUS[i] = packs[i - 4].packageSKU;
		}

		string key = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
		GoogleIAB.init(key);

		// Resetting here drops any purchase or query left pending from an earlier start.
		_currentAction = ECurrentAction.NONE;

		// A null check keeps any earlier callback in place rather than clearing it.
		if (check != null)
			onPurchaseResult = check;
	}

	private enum ECurrentAction {
		NONE,
		PURCHASE,
		QUERY_INV
	}

	/// <summary>
	/// While a purchase or query is pending, result is called at once with (null, false) and
	/// nothing starts; otherwise the outcome arrives later through the purchase events.
	/// </summary>
	public void Purchase(string sku_, OnResult result) {
		if (_currentAction != ECurrentAction.NONE) {
			result(null, false);
		} else {		
			_currentAction = ECurrentAction.PURCHASE;
			onPurchaseResult = result;

			GoogleIAB.purchaseProduct(sku_);
		}
	}

	public void CheckOrder(OnResult result)
	{
		DebugConsole.Log("checkOrder");
		// A null result, or a query already running, makes the call do nothing and call nobody
		// back. Allowing PURCHASE lets a completed purchase continue into the query that records
		// it.
		if (result != null && (_currentAction == ECurrentAction.NONE || _currentAction == ECurrentAction.PURCHASE)) {
			_currentAction = ECurrentAction.QUERY_INV;
			onPurchaseResult = result;
			GoogleIAB.queryInventory(SKUS);
		}
	}

	/// <summary>
	/// Restoring re-runs StartShop; restored items are recorded when the billing-supported event
	/// triggers the inventory query.
	/// </summary>
	public void RestorePurchase(OnResult result)
	{
		if (result != null)
			StartShop(result);
	}

	private ECurrentAction _currentAction = ECurrentAction.NONE;

	/// <summary>
	/// Set only by the billing supported and not-supported events.
	/// </summary>
	bool _isInitialized = false;

	public bool IsInitialized {
		get { return _isInitialized; }
	}

	#region Prime31 callbacks

	void gpBillingSupportedEvent()
	{
		_isInitialized = true;
		DebugConsole.Log("billingSupportedEvent");
		if (onPurchaseResult != null)
			CheckOrder(onPurchaseResult);
		else {
			// CheckOrder ignores a null callback, so an empty lambda is passed to make sure the
			// startup query still runs.
			CheckOrder((a, b) => { });
		}
	}

	void gpBillingNotSupportedEvent(string error)
	{
		_isInitialized = false;
		DebugConsole.Log("billingNotSupportedEvent: " + error);
		if (onPurchaseResult != null) {
			onPurchaseResult(null, false);
			onPurchaseResult = null;
		}

	}

	/// <summary>
	/// Linear scan of saved records; a product counts as recorded only when both SKU and order ID
	/// match, so the same SKU under a new order ID is treated as new.
	/// </summary>
	private bool checkProductIsPurchased(string sku, string orderID) {
		foreach(CSaveFactory2.PurchaseRecord pr in CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.records) {
			if (pr.ItemSku == sku && pr.OrderID == orderID)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true only when a new record is written. Products already recorded skip the record
	/// and save but still reach the consume step below.
	/// </summary>
	private bool addProductToInventory(string sku, string orderID) {
		bool rtn = false;

		if (!checkProductIsPurchased(sku, orderID))	{
			CSaveFactory2.PurchaseRecord pr = CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.MakeRecord();
			switch (sku) {
				case BITS_100:
				case BITS_150:
				case BITS_300:
				case BITS_600:
				case BITS_1000:
					pr.ItemSku = sku;
					pr.ShopType = EShopType.GOOGLE_PLAY;
					pr.Finished = true;
					pr.OrderID = orderID;

					// A missing order ID is replaced by the current UTC tick count.
					if (string.IsNullOrEmpty (pr.OrderID))
						pr.OrderID = DateTime.UtcNow.Ticks.ToString ();

					CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.Add (pr);

					rtn = true;
					break;
				default:
					// Any non-empty SKU is recorded here, even one matching no known package; an
					// empty SKU gets no record and leaves rtn false.
					if (!string.IsNullOrEmpty (sku)) {
						pr.ItemSku = sku;
						pr.ShopType = EShopType.GOOGLE_PLAY;
						pr.Finished = true;
						pr.OrderID = orderID;

						if (string.IsNullOrEmpty (pr.OrderID))
							pr.OrderID = DateTime.UtcNow.Ticks.ToString ();

						CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.Add (pr);

						rtn = true;
					}
					break;
			}

			// A package SKU gets PACKAGE type and the package ID as content; an SKU matching no
			// package keeps whatever type and content MakeRecord set.
			switch (sku) {
			case BITS_100:
			case BITS_150:
			case BITS_300:
			case BITS_600:
			case BITS_1000:
				pr.ItemType = EShopItemType.BITS;
				int bitCount = SkuToBitCount(sku);
				pr.Content = bitCount.ToString();
				DebugConsole.Log ("  " + CGlobalMgr.SaveMgr.saveData.PlayerInfo.Bits + " Added : " + pr.Content);
				break;
			default:
				// If it is package
				if (!string.IsNullOrEmpty(sku) && CSongPackageList.g_packageList != null) {
					for (int i = 0; i < CSongPackageList.g_packageList.packages.Count; ++i) {
						if(CSongPackageList.g_packageList.packages[i].packageSKU == sku) {
							pr.ItemType = EShopItemType.PACKAGE;
							pr.Content = CSongPackageList.g_packageList.packages[i].packageID;
						}
					}
				}
				break;
			}

			CGlobalMgr.SaveMgr.Save();
		}


		// Consuming runs for currency SKUs and known package SKUs whether or not a record was just
		// added; other SKUs are not consumed.
		switch (sku) {
			case BITS_100:
			case BITS_150:
			case BITS_300:
			case BITS_600:
			case BITS_1000:
				CSocial.g_instance.reportAchievement("YOUR_PURCHASE_ONCE_ACHIEVEMENT_ID");
				GoogleIAB.consumeProduct(sku);
				break;
			default:
				// If it is package
				if (!string.IsNullOrEmpty(sku) && CSongPackageList.g_packageList != null) {
					for (int i = 0; i < CSongPackageList.g_packageList.packages.Count; ++i) {
						if(CSongPackageList.g_packageList.packages[i].packageSKU == sku) {
							CSocial.g_instance.reportAchievement("YOUR_PURCHASE_ONCE_ACHIEVEMENT_ID");
							GoogleIAB.consumeProduct(sku);
						}
					}
				}
				break;
		}
		
		return rtn;
	}

	/// <summary>
	/// Records each reported purchase, collecting only SKUs newly added, then rebuilds the price
	/// table from the returned SKU details. The callback gets (newPurchased, true) even when the
	/// list is empty, and the action returns to NONE.
	/// </summary>
	void gpQueryInventorySucceededEvent(List<GooglePurchase> prods, List<GoogleSkuInfo> skus)
	{
		DebugConsole.Log("query succed");

		List<string> newPurchased = new List<string>();
		for (int i = 0; i < prods.Count; i++) {
			DebugConsole.Log(prods[i].productId + ":" + prods[i].orderId);
			if (addProductToInventory(prods[i].productId, prods[i].orderId)) {
				newPurchased.Add(prods[i].productId);
			}
		}

		SKUItems = new Dictionary<string, SKUItem>();
		for (int i = 0; i < skus.Count; i++) {
			SKUItem item = new SKUItem();
			item.sku = skus[i].productId;
			item.price = skus[i].price;
			item.currency = skus[i].priceCurrencyCode;
			SKUItems.Add(item.sku, item);
		}

		if (onPurchaseResult != null) {
			onPurchaseResult(newPurchased, true);
			onPurchaseResult = null;
		}
		_currentAction = ECurrentAction.NONE;
	}

	/// <summary>
	/// Reports (null, false) and frees the action slot so a new purchase or query can start.
	/// </summary>
	void gpQueryInventoryFailedEvent(string error)
	{
		if (onPurchaseResult != null) {
			onPurchaseResult(null, false);
			onPurchaseResult = null;
		}
		_currentAction = ECurrentAction.NONE;
	}

	/// <summary>
	/// The purchase argument is not read; the pending callback moves into an inventory query, which
	/// records the purchase and then fires it.
	/// </summary>
	void gpPurchaseSucceededEvent(GooglePurchase purchase)
	{
		CheckOrder(onPurchaseResult);
	}
	/// <summary>
	/// Logs code and message, reports (null, false) and frees the action slot.
	/// </summary>
	void gpPurchaseFailedEvent(string errorMessage, int errorCode)
	{
		DebugConsole.Log(errorCode + ":" + errorMessage);
		if (onPurchaseResult != null) {
			onPurchaseResult(null, false);
			onPurchaseResult = null;
		}
		_currentAction = ECurrentAction.NONE;
	}

	#endregion

	#endregion

	/// <summary>
	/// Reloads the save and buys non-store items with in-game currency. Premium costs 300 Bits and
	/// is refused when the full version is owned; Exp2 costs 100 Bits and calls addDoubleExpTime;
	/// any other ID is looked up among avatars priced in Bits or Frags. A success adds a finished
	/// record with its cost, saves and calls onBuy(true); a refusal shows a message box whose
	/// button calls onBuy(false).
	/// </summary>
	public static void PurchaseItemInternal(string itemId, OnBuyComplete onBuy) {
		CGlobalMgr.SaveMgr.Load ();

		switch (itemId) {
			case "Premium":
				if (CPlayerInfo.isFullVersion()) {
					CUILayer.MessageBox(CMultiLangMgr.getString("_mess_owned"), CUI_MessageBox.MB_Type.OK, (mb, yes) => { onBuy(false); mb.Dismiss(); });
				}
				else if (CGlobalMgr.SaveMgr.saveData.PlayerInfo.Bits < 300) {
					CUILayer.MessageBox(CMultiLangMgr.getString("_error_not_enough_bits"), CUI_MessageBox.MB_Type.OK, (mb, yes) => { onBuy(false); mb.Dismiss(); });
				}
				else {
					CSaveFactory2.PurchaseRecord record = CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.MakeRecord ();
					record.ShopType = EShopType.BITS;
					record.ItemType = EShopItemType.PREMIUM;
					record.Finished = true;
					record.Cost = 300;

					CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.Add(record);
					CGlobalMgr.SaveMgr.Save();

					onBuy(true);
				}


				break;
			case "Exp2":
				if (CGlobalMgr.SaveMgr.saveData.PlayerInfo.Bits < 100) {
					CUILayer.MessageBox(CMultiLangMgr.getString("_error_not_enough_bits"), CUI_MessageBox.MB_Type.OK, (mb, yes) => { onBuy(false); mb.Dismiss(); });
				}
				else {
					CPlayerInfo.addDoubleExpTime(1200);

					CSaveFactory2.PurchaseRecord record = CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.MakeRecord ();
					record.ShopType = EShopType.BITS;
					record.ItemType = EShopItemType.DOUBLE_EXP;
					record.Finished = true;
					record.Cost = 100;

					CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.Add(record);
					CGlobalMgr.SaveMgr.Save();

					onBuy(true);
				}
				break;
			default:
				// An ID that matches no avatar leaves the loop and gets onBuy(false) without a
				// message.
				List<CAvatorList.AvatorInfo> itemList = CAvatorList.g_avatorList.avators;

				foreach(CAvatorList.AvatorInfo i in itemList) {
					if (i.id == itemId) {
						// Ownership is checked before price, so an owned item shows the owned
						// message even when the player cannot afford it.
						if (CGlobalMgr.SaveMgr.saveData.PlayerInfo.isItemOwned(itemId)) {
							CUILayer.MessageBox(CMultiLangMgr.getString("_mess_owned"), CUI_MessageBox.MB_Type.OK, (mb, yes) => { onBuy(false); mb.Dismiss(); });
							return;
						}

						CSaveFactory2.PurchaseRecord record = CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.MakeRecord ();

						record.ItemType = EShopItemType.ITEM;
						record.Content = itemId;
						record.Finished = true;
						record.Cost = i.price;

						if(i.curreny == CAvatorList.EAvatorCurrency.BIT) {
							if (CGlobalMgr.SaveMgr.saveData.PlayerInfo.Bits < i.price) {
								CUILayer.MessageBox(CMultiLangMgr.getString("_error_not_enough_bits"), CUI_MessageBox.MB_Type.OK, (mb, yes) => { onBuy(false); mb.Dismiss(); });
								return;
							}

							record.ShopType = EShopType.BITS;
						}
						else if(i.curreny == CAvatorList.EAvatorCurrency.FRAG){
							if (CGlobalMgr.SaveMgr.saveData.PlayerInfo.Frags < i.price) {
								CUILayer.MessageBox(CMultiLangMgr.getString("_error_not_enough_frags"), CUI_MessageBox.MB_Type.OK, (mb, yes) => { onBuy(false); mb.Dismiss(); });
								return;
							}

							record.ShopType = EShopType.FRAG;
						}
						else if(i.curreny == default(CAvatorList.EAvatorCurrency))
						{
							onBuy(false);
							return;
						}
						
						CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.Add(record);
						CGlobalMgr.SaveMgr.Save();

						onBuy(true);
						return;
					}
				}

				onBuy(false);
				break;
		}
	}

	/// <summary>
	/// Called with true when a record was saved and false when the purchase was refused.
	/// </summary>
	public delegate void OnBuyComplete(bool res);
	#endregion
}
