/*
 * Builds and runs the shop scene. Awake instantiates the shop UI prefab, applies the saved
 * language and bit balance, and attaches handlers to the C4_ShopUI_MasterManager events. It then
 * asks ShopMgr to start the store, and the store's callback launches Init. Init turns song
 * packages, four bit SKUs, event songs, the two fixed items and the shop avatars into
 * ScriptableObject data and hands each array to the UI. Items and music are bought through BuyItem
 * and buyItemInternal, which call CShopMgr.PurchaseItemInternal. Bits and packages are bought
 * through StorePurchasingUI, which calls ShopMgr.Purchase with a SKU. Both paths share
 * m_actionBlock and LoadingMB, and upload player info before and after the purchase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class CShopSceneMgr : CSingleton<CShopSceneMgr>
{
    /// <summary>
    /// Premium and Exp2 are always the first two entries of the item list. Premium's purchased flag
    /// follows CPlayerInfo.isFullVersion.
    /// </summary>
    public C4_ShopUI_ItemDataScriptableObject Premium;
    public C4_ShopUI_ItemDataScriptableObject Exp2;
    /// <summary>
    /// Shows the bit balance. It is refreshed from the save data after every item, music and bit
    /// purchase result.
    /// </summary>
    public CShopSetBit setBit = null;
    /// <summary>
    /// Becomes true once onAllLoadingFinish has run and, when a loading scene exists, its loadEnd
    /// callback has also fired.
    /// </summary>
    public bool m_setupEnd = false;

    /// <summary>
    /// While true, BuyItem and StorePurchasingUI return at once and start nothing. Each purchase
    /// path sets it at the start and clears it on every completion path. Leaving the scene sets it
    /// and never clears it.
    /// </summary>
    public bool m_actionBlock = false;

    public GameObject shopPrefab;

    /// <summary>
    /// Wait message shown during a purchase. Whichever code finishes first dismisses it and sets it
    /// to null, so later null checks skip a second dismissal.
    /// </summary>
    CUI_MessageBox LoadingMB = null;

    void Awake()
    {
        m_actionBlock = false;
        // The shop prefab is parented under this object at its local origin.
        GameObject go = Instantiate(shopPrefab);
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;

        //set language
        if (CGlobalMgr.SaveMgr.saveData.Setting.Language == ELanguage.en)
        {
            // Only the en, jp and zh_tw settings are mapped. Any other setting leaves the shop UI
            // language unchanged.
            CSingleton<C4_ShopUI_MasterManager>.Instance.SetLanguage(C4_ShopUI_MultiLangManager.Language.English);
        }
        else if (CGlobalMgr.SaveMgr.saveData.Setting.Language == ELanguage.jp)
        {
            CSingleton<C4_ShopUI_MasterManager>.Instance.SetLanguage(C4_ShopUI_MultiLangManager.Language.Japanese);
        }
        else if (CGlobalMgr.SaveMgr.saveData.Setting.Language == ELanguage.zh_tw)
        {
            CSingleton<C4_ShopUI_MasterManager>.Instance.SetLanguage(C4_ShopUI_MultiLangManager.Language.Chinese);
        }

        setBit.SetBit(CGlobalMgr.SaveMgr.saveData.PlayerInfo.Bits);

        // The fragment count shown by the shop UI is reset to zero each time the scene wakes.
        CSingleton<C4_ShopUI_MasterManager>.Instance.userFragCount = 0;

        CSingleton<C4_ShopUI_MasterManager>.Instance.onReadyToExitShopScene += delegate()
        {
            // Blocks any new purchase while the scene reloads the free play page, using its stored
            // pageType.
            m_actionBlock = true;
            CGlobalMgr.FreePlay.load(gameObject, CGlobalMgr.FreePlay.get().pageType);
        };

        CSingleton<C4_ShopUI_MasterManager>.Instance.onAllLoadingFinish += delegate()
        {
            // A requested package takes precedence over a requested item, so at most one detail
            // animation plays.
            if (!String.IsNullOrEmpty(CGlobalMgr.Shop.get().loadPackage))
            {
                CSingleton<C4_ShopUI_MasterManager>.Instance.PlayGotoTargetPackageDetailModeAnimation(
                    CGlobalMgr.Shop.get().loadPackage);
            }
            else if (!String.IsNullOrEmpty(CGlobalMgr.Shop.get().loadItem))
            {
                CSingleton<C4_ShopUI_MasterManager>.Instance.PlayGotoTargetItemDetailModeAnimation(
                    CGlobalMgr.Shop.get().loadItem);
            }
            // With a loading scene present, m_setupEnd waits for that scene's loadEnd callback.
            // Without one, it is set immediately.
            if (CLoadScene.g_instance != null)
            {
                CLoadScene.g_instance.loadEnd(delegate()
                {
                    m_setupEnd = true;
                });
            }
            else
            {
                m_setupEnd = true;
            }
        };

        CSingleton<C4_ShopUI_MasterManager>.Instance.onBitBuyButtonPressedEvent += delegate(C4_ShopUI_BitDataScriptableObject bit)
        {
            // The balance is redrawn whatever the result, since a failed store purchase may still
            // have changed the saved bits.
            StorePurchasingUI(bit.UID, delegate(bool res)
            {
                setBit.SetBit(CGlobalMgr.SaveMgr.saveData.PlayerInfo.Bits);
            });
        };

        CSingleton<C4_ShopUI_MasterManager>.Instance.onItemBuyButtonPressedEvent += new C4_ShopUI_MasterManager.OnItemBuyButtonPressed(
        delegate(C4_ShopUI_ItemDataScriptableObject item)
        {
            // Items ask for confirmation first, with the item name formatted into the localized
            // message. Music purchases skip this step.
            CUILayer.MessageBox(string.Format(CMultiLangMgr.getString("_mess_purchase_confrim"), item.itemName), CUI_MessageBox.MB_Type.YES_NO,
                (CUI_MessageBox mb, CUI_MessageBox.MB_ActionType yes) =>
                {
                    mb.Dismiss();
                    if (yes == CUI_MessageBox.MB_ActionType.YES)
                    {
                        BuyItem(item.UID, delegate(bool res)
                        {
                            // When PurchaseItemInternal fails, buyItemInternal reports false
                            // without dismissing the wait box, so it is dismissed here.
                            if (LoadingMB != null)
                            {
                                LoadingMB.Dismiss();
                                LoadingMB = null;
                            }

                            // Reloads the save data so the balance and ownership shown afterwards
                            // reflect the purchase.
                            CGlobalMgr.SaveMgr.Load();
                            setBit.SetBit(CGlobalMgr.SaveMgr.saveData.PlayerInfo.Bits);

                            if (res)
                            {
                                // Exp2 is never marked fully purchased, so it stays buyable. Every
                                // other item is marked on success.
                                if (item.UID != "Exp2")
                                {
                                    item.alreadyFullyPurchased = true;
                                }
                                // Premium's flag is rechecked after every successful item
                                // purchase, not only when Premium itself was bought.
                                if (CPlayerInfo.isFullVersion())
                                {
                                    Premium.alreadyFullyPurchased = true;
                                }

                                CSingleton<C4_ShopUI_MasterManager>.Instance.UpdateItemPageData();
                                CAnalytics.ItemBought(item.UID);
                            }
                        });
                    }
                });

        });

        CSingleton<C4_ShopUI_MasterManager>.Instance.onMusicBuyButtonPressedEvent += delegate(C4_ShopUI_MusicDataScriptableObject music)
        {
            BuyItem(music.UID, delegate(bool res)
            {
                if (LoadingMB != null)
                {
                    LoadingMB.Dismiss();
                    LoadingMB = null;
                }

                CGlobalMgr.SaveMgr.Load();
                setBit.SetBit(CGlobalMgr.SaveMgr.saveData.PlayerInfo.Bits);

                if (res)
                {
                    music.alreadyFullyPurchased = true;
                    CSingleton<C4_ShopUI_MasterManager>.Instance.UpdateMusicPageData();
                }
            });
        };

        CSingleton<C4_ShopUI_MasterManager>.Instance.onPackageBuyButtonPressedEvent += delegate(C4_ShopUI_PackageDataScriptableObject package)
        {
            StorePurchasingUI(package.UID, delegate(bool res)
            {
                // Packages are marked owned only on success. The bit balance is not refreshed on
                // this path.
                if (res)
                {
                    package.alreadyFullyPurchased = true;
                    CSingleton<C4_ShopUI_MasterManager>.Instance.UpdatePackagePageData();
                }
            });
        };

        // Init runs only after StartShop calls back, so SKU details and prices are available when
        // the data is built. The callback's SKU list and flag are ignored.
        CGlobalMgr.ShopMgr.StartShop(delegate(List<string> a, bool b) { StartCoroutine(Init()); });
    }


    /// <summary>
    /// Receives true only when both the purchase and the upload that follows it succeed.
    /// </summary>
    delegate void OnBuyComplete(bool res);

    /// <summary>
    /// Writes one line per skill, separated by line breaks. Each skill is tested for EXP, genre
    /// EXP, HP and heal boosts in that order, and only the first match is written. A skill with no
    /// match still adds a line break if it is not first. Example: skills [EXP 10, HP 5] produce
    /// "Exp\t+10%", a line break, then "Hp  \t+5%", each label wrapped in a cyan colour tag.
    /// </summary>
    string getAvatorDescription(CAvatorList.AvatorInfo ava)
    {
        var builder = new StringBuilder();
        for (var i = 0; i < ava.skills.Count; ++i)
        {
            if (i != 0)
            {
                builder.AppendLine();
            }

            var skill = ava.skills[i];
            {
                var cont = skill.GetEXPBoost();
                if (cont != null)
                {
                    builder.AppendFormat("<color=\"cyan\">Exp</color>\t+{0}%", cont.percent);
                    continue;
                }
            }
            {
                var cont = skill.GetEXPGenreBoost();
                if (cont != null)
                {
                    builder.AppendFormat("<color=\"cyan\">Exp</color>\t+{0}% ({1})", cont.percent, cont.genre);
                    continue;
                }
            }
            {
                var cont = skill.GetHpBoost();
                if (cont != null)
                {
                    builder.AppendFormat("<color=\"cyan\">Hp  </color>\t+{0}%", cont.percent);
                    continue;
                }
            }
            {
                var cont = skill.GetHealBoost();
                if (cont != null)
                {
                    builder.AppendFormat("<color=\"cyan\">Heal</color>\t+{0}%", cont.percent);
                    continue;
                }
            }
        }
        return builder.ToString();
    }

    IEnumerator Init()
    {
        // Waits one frame before building the shop data.
        yield return 0;

        //=========================================================================
        List<CSongPackageList.CSongPackageData> shopPackage = CSongPackageList.g_packageList.shopPackages;
        C4_ShopUI_PackageDataScriptableObject[] packageList = new C4_ShopUI_PackageDataScriptableObject[shopPackage.Count];

        for (int i = 0; i < shopPackage.Count; i++)
        {
            packageList[i] = ScriptableObject.CreateInstance<C4_ShopUI_PackageDataScriptableObject>();
            packageList[i].UID = shopPackage[i].packageSKU;

            packageList[i].songDataList = new C4_ShopUI_PackageDataScriptableObject.SongData[shopPackage[i].Songs.Length];
            packageList[i].packageNameSprite = shopPackage[i].PackageSprite;

            // Each song's preview clip is loaded and awaited one at a time, so Init takes as long
            // as all the previews combined.
            for (int j = 0; j < shopPackage[i].Songs.Length; j++)
            {
                packageList[i].songDataList[j].songIconSprite = shopPackage[i].Songs[j].icon;
                packageList[i].songDataList[j].songNameSprite = CSongList.songList[shopPackage[i].Songs[j].id].Asset.m_songNameSprite;

                var ac = new CLoadPkgMgr.CLoadPkgAsynOp<AudioClip>();
                yield return StartCoroutine(ac.getAsyn(CSongList.songList[shopPackage[i].Songs[j].id].PreviewAudio.id));
                packageList[i].songDataList[j].songAudioPreview = ac.obj;
                packageList[i].songDataList[j].BGCoverSpriteID = CSongList.songList[shopPackage[i].Songs[j].id].Cover.id;
            }

            // Ownership is checked by packageID, while the UI's UID is the packageSKU.
            packageList[i].alreadyFullyPurchased = CGlobalMgr.SaveMgr.saveData.PlayerInfo.isPackageOwned(shopPackage[i].packageID);

            var skuDetail = CGlobalMgr.ShopMgr.GetSKUDetailBySKU(shopPackage[i].packageSKU);
            // With no SKU detail, the price string keeps its default value.
            if (skuDetail != null)
                packageList[i].packagePriceString = skuDetail.price;
        }

        CSingleton<C4_ShopUI_MasterManager>.Instance.SetPackageListReference(packageList);

        //=========================================================================
        C4_ShopUI_BitDataScriptableObject[] bitList = new C4_ShopUI_BitDataScriptableObject[4];

        // The four bit SKUs are fixed, and their display names are hard-coded English text.
        bitList[0] = SetUpBitsDesc("100 Bits", "bits_100");
        bitList[1] = SetUpBitsDesc("300 Bits", "bits_300");
        bitList[2] = SetUpBitsDesc("600 Bits", "bits_600");
        bitList[3] = SetUpBitsDesc("1000 Bits", "bits_1000");

        CSingleton<C4_ShopUI_MasterManager>.Instance.SetBitListReference(bitList);

        //=========================================================================
        List<C4_ShopUI_MusicDataScriptableObject> musicList = new List<C4_ShopUI_MusicDataScriptableObject>();
        foreach (CSongList.SongData song in CSongList.songList.Songs)
        {
            // Only songs of type EVENT appear on the music page.
            if (song.Type != CSongList.SongType.EVENT)
                continue;
            var music = ScriptableObject.CreateInstance<C4_ShopUI_MusicDataScriptableObject>();
            music.UID = song.id;
            music.musicNameString = song.Name;
            var ac = new CLoadPkgMgr.CLoadPkgAsynOp<AudioClip>();
            yield return StartCoroutine(ac.getAsyn(song.PreviewAudio.id));
            music.previewMusic = ac.obj;
            musicList.Add(music);
        }

        CSingleton<C4_ShopUI_MasterManager>.Instance.SetMusicListReference(musicList.ToArray());

        //=========================================================================

        Premium.alreadyFullyPurchased = CPlayerInfo.isFullVersion();
        // Resulting order: Premium, Exp2, then the shop-visible avatars in avatar list order.
        List<C4_ShopUI_ItemDataScriptableObject> items = new List<C4_ShopUI_ItemDataScriptableObject>();

        items.Add(Premium);
        items.Add(Exp2);


        for (var i = 0; i < CAvatorList.g_avatorList.avators.Count; ++i)
        {
            var ava = CAvatorList.g_avatorList.avators[i];
            if (!ava.showinShop)
                continue;

            var it = ScriptableObject.CreateInstance<C4_ShopUI_ItemDataScriptableObject>();
            it.itemSprite = ava.thumb;
            // A currency other than BIT or FRAG leaves itemPriceType at its default.
            if (ava.curreny == CAvatorList.EAvatorCurrency.BIT)
            {
                it.itemPriceType = C4_ShopUI_PriceType.PriceType.Bit;
            }
            else if (ava.curreny == CAvatorList.EAvatorCurrency.FRAG)
            {
                it.itemPriceType = C4_ShopUI_PriceType.PriceType.Frag;
            }
            it.itemPrice = ava.price.ToString();
            it.itemName = "<color=\"cyan\">[Character]</color> " + ava.name;
            it.UID = ava.id;
            // All three language entries share the same localized preview string and the same
            // skill text built by getAvatorDescription.
            it.descriptionInfoList = new C4_ShopUI_ItemDataScriptableObject.DescriptionInfo[3];

            it.descriptionInfoList[0].language = C4_ShopUI_MultiLangManager.Language.English;
            it.descriptionInfoList[0].itemPreviewDescription = CMultiLangMgr.getString("_mess_shop_avator_desc");
            it.descriptionInfoList[0].itemDetailDescriptionText = getAvatorDescription(ava);

            it.descriptionInfoList[1].language = C4_ShopUI_MultiLangManager.Language.Chinese;
            it.descriptionInfoList[1].itemPreviewDescription = CMultiLangMgr.getString("_mess_shop_avator_desc");
            it.descriptionInfoList[1].itemDetailDescriptionText = it.descriptionInfoList[0].itemDetailDescriptionText;

            it.descriptionInfoList[2].language = C4_ShopUI_MultiLangManager.Language.Japanese;
            it.descriptionInfoList[2].itemPreviewDescription = CMultiLangMgr.getString("_mess_shop_avator_desc");
            it.descriptionInfoList[2].itemDetailDescriptionText = it.descriptionInfoList[0].itemDetailDescriptionText;

            it.alreadyFullyPurchased = CGlobalMgr.SaveMgr.saveData.PlayerInfo.isItemOwned(ava.id);
            items.Add(it);
        }

        // All four Set*ListReference calls must come before InstantiateAllPrefab, which builds the
        // UI from these arrays.
        CSingleton<C4_ShopUI_MasterManager>.Instance.SetItemListReference(items.ToArray());

        //Here we tell shopUI to initialize all prefab with all data provide above
        CSingleton<C4_ShopUI_MasterManager>.Instance.InstantiateAllPrefab();
    }

    /// <summary>
    /// Creates one bit entry. The price is filled in only when ShopMgr has details for the SKU.
    /// </summary>
    C4_ShopUI_BitDataScriptableObject SetUpBitsDesc(string name, string sku)
    {
        var Bit = ScriptableObject.CreateInstance<C4_ShopUI_BitDataScriptableObject>();
        Bit.bitName = name;
        Bit.UID = sku;
        var skuDetail = CGlobalMgr.ShopMgr.GetSKUDetailBySKU(sku);
        if (skuDetail != null)
            Bit.bitPrice = skuDetail.price;
        return Bit;
    }

    void BuyItem(string itemID, OnBuyComplete onBuy)
    {
        // Any purchase already in flight makes this call do nothing, so onBuy is never invoked for
        // it.
        if (CSingleton<CShopSceneMgr>.Instance.m_actionBlock)
            return;
        CSingleton<CShopSceneMgr>.Instance.m_actionBlock = true;

        LoadingMB = CUILayer.MessageBoxNoBtn(CMultiLangMgr.getString("_mess_wait_purchase"));

        // Player info is uploaded before buying. On error, the failure message is shown, onBuy
        // gets false, the wait box is cleared and purchases are unblocked.
        CGlobalMgr.Server.UploadPlayerInfoWithCB(true, true, delegate(CServer.Result result)
        {
            if (!result.IsError())
            {
                buyItemInternal(itemID, onBuy);
            }
            else
            {
                CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_purchase_failed"));
                onBuy(false);

                if (LoadingMB != null)
                {
                    LoadingMB.Dismiss();
                    LoadingMB = null;
                }

                CSingleton<CShopSceneMgr>.Instance.m_actionBlock = false;
            }
        });
    }

    void buyItemInternal(string itemID, OnBuyComplete onBuy)
    {
        // On purchase failure, this path unblocks and reports false without a message and without
        // dismissing the wait box. The caller's callback handles the dismissal.
        CShopMgr.PurchaseItemInternal(itemID, (bool res) =>
        {
            if (!res)
            {
                CSingleton<CShopSceneMgr>.Instance.m_actionBlock = false;
                onBuy(false);
                return;
            }

            CGlobalMgr.Server.UploadPlayerInfoWithCB(true, true, delegate(CServer.Result result)
            {
                // A network save is started whatever the upload result, and its own result is
                // ignored.
                CGlobalMgr.NetworkSave.Save
                (
                    ENetworkSource.LOCAL_OR_REMOTE,
                    ENetworkSaveAction.WRITE,
                    false,
                    r => { }
                );
                // The block is lifted before onBuy runs, so the callback sees purchases already
                // allowed again.
                CSingleton<CShopSceneMgr>.Instance.m_actionBlock = false;

                if (!result.IsError())
                {
                    onBuy(true);
                }
                else
                {
                    CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_purchase_failed"));
                    onBuy(false);
                }

                if (LoadingMB != null)
                {
                    LoadingMB.Dismiss();
                    LoadingMB = null;
                }
            });
        });
    }

    /// <summary>
    /// Same gate and pre-upload as BuyItem, but the purchase itself goes through the store by SKU
    /// inside a coroutine.
    /// </summary>
    void StorePurchasingUI(string isku, OnBuyComplete cb)
    {
        if (CSingleton<CShopSceneMgr>.Instance.m_actionBlock)
            return;
        CSingleton<CShopSceneMgr>.Instance.m_actionBlock = true;

        LoadingMB = CUILayer.MessageBoxNoBtn(CMultiLangMgr.getString("_mess_wait_purchase"));

        CGlobalMgr.Server.UploadPlayerInfoWithCB(true, true, delegate(CServer.Result result)
        {
            if (!result.IsError())
            {
                StartCoroutine(StorePurchasingUIInternal(isku, cb));
            }
            else
            {
                CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_purchase_failed"));
                cb(false);

                if (LoadingMB != null)
                {
                    LoadingMB.Dismiss();
                    LoadingMB = null;
                }

                CSingleton<CShopSceneMgr>.Instance.m_actionBlock = false;
            }
        });
    }

    IEnumerator StorePurchasingUIInternal(string isku, OnBuyComplete cb)
    {
        // Waits 0.8 seconds before starting the store purchase.
        yield return new WaitForSeconds(0.8f);
        CGlobalMgr.ShopMgr.Purchase(isku, (List<string> skus, bool succeed) =>
        {
            // Counts as success only if the store reports success and the returned SKU list
            // contains this SKU.
            if (succeed && skus != null && skus.Contains(isku))
            {
                CGlobalMgr.Server.UploadPlayerInfoWithCB(true, true, delegate(CServer.Result result)
                {
                    CSingleton<CShopSceneMgr>.Instance.m_actionBlock = false;

                    if (LoadingMB != null)
                    {
                        LoadingMB.Dismiss();
                        LoadingMB = null;
                    }

                    if (!result.IsError())
                    {
                        cb(true);
                    }
                    else
                    {
                        cb(false);
                        CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_purchase_failed"));
                    }
                });

                // The network save starts right after the upload request, without waiting for the
                // upload's result.
                CGlobalMgr.NetworkSave.Save
                (
                    ENetworkSource.LOCAL_OR_REMOTE,
                    ENetworkSaveAction.WRITE,
                    false,
                    res => { }
                );
            }
            else
            {
                if (LoadingMB != null)
                {
                    LoadingMB.Dismiss();
                    LoadingMB = null;
                }

                cb(false);
                CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_purchase_failed"));
                CSingleton<CShopSceneMgr>.Instance.m_actionBlock = false;
            }
        });
    }

    public void sendUIMinmumMessage()
    {
        // BroadcastMessage calls UIMinimun on this object and all its children. This class's own
        // handler does nothing.
        BroadcastMessage("UIMinimun");
    }

    void UIMinimun()
    {
    }

    public void resetShopState()
    {
    }
}
