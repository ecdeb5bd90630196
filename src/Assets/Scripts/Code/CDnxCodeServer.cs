/*
 * Redeems alphanumeric gift codes in two server round trips and turns them into local rewards. The
 * first request (codeEntry, codeEntryCorotine) checks the code and learns its reward type and
 * content. The game stores that as an unfinished purchase record, saves it, and only then calls
 * codeCommit. The commit request confirms the code. On "Succeed" the matching record is marked
 * finished, the reward is granted and the save is synced to the network. checkAllLocalRecord
 * resends the commit for every code record still unfinished, so a grant that was stored but never
 * committed can be finished later.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using static CSaveFactory2;
using MiniJSON;
using System;
using UnityEngine;

public class CDnxCodeServer : CSingletonGlobal<CDnxCodeServer>
{
    /// <summary>
    /// Format string: {0} receives the upper-cased code and {1} the order id taken from the save's
    /// system identifier.
    /// </summary>
    public string addEntryUrl;
    /// <summary>
    /// Same placeholders as addEntryUrl. The order id passed in must equal the one stored in the
    /// purchase record, or the commit finds nothing to grant.
    /// </summary>
    public string commitCodeUrl;


    /// <summary>
    /// Validates the code and starts the request. An empty, null or non-alphanumeric code only
    /// shows the format error. With no network connection only the network error is shown.
    /// </summary>
    public void codeEntry(string code)
    {
        if (!String.IsNullOrEmpty(code))
        {
            // The pattern accepts ASCII letters and digits only. Its `*` would accept an empty
            // string, but that case is already turned away above.
            Regex regex = new Regex("^[a-zA-Z0-9]*$");
            if (regex.IsMatch(code))
            {
                if (CNetwork.isNetworkConnected())
                {
                    // The coroutine runs on the global manager object, not on this singleton. The
                    // code is upper-cased here, so "ab12" is sent and later stored as "AB12".
                    CGlobalMgr.get().StartCoroutine(codeEntryCorotine(code.ToUpper()));
                }
                else
                {
                    CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_network_error"));
                }
            }
            else
            {
                CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_entry_format_error"));
            }
        }
        else
        {
            CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_entry_format_error"));
        }
    }
    /// <summary>
    /// Shows a wait box, sends the entry request and, on success, stores an unfinished purchase
    /// record for the returned reward before committing it. Every path dismisses the wait box
    /// before showing its own message.
    /// </summary>
    IEnumerator codeEntryCorotine(string code)
    {
        CUI_MessageBox mb = CUILayer.MessageBoxNoBtn(CMultiLangMgr.getString("_mess_wait"));
        // The save's identifier serves as the order id. The entry record and the later commit
        // lookup are both keyed on this value together with the code.
        string orderID = CGlobalMgr.SaveMgr.saveData.sysinfo0.identifier.ToString();
        string url = string.Format(addEntryUrl, code, orderID);
        WWW www = new WWW(url);

        yield return www;

        if (String.IsNullOrEmpty(www.error))
        {
            var res = Json.Deserialize(www.text) as Dictionary<string, object>;
            // Error replies use fixed server strings. Each known string maps to its own localized
            // message, and anything else falls to the generic code error.
            if (res.ContainsKey("error"))
            {
                
                mb.Dismiss();
                string err = res["error"].ToString();
                switch (err)
                {
                    case "Server Maintenance":
                        CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_server_maintenance"));
                        break;
                    case "Code Invalid":
                        CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_entry_format_error"));
                        break;
                    case "Code Used":  //Code used
                        CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_code_used"));
                        break;
                    case "Code Invalid Or Used":  //Code inalid or used, can not distinguish
                        CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_code_used_or_error"));
                        break;
                    default:
                        CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_code_error"));
                        break;
                }
            }
            else  //successfully add entry. {"result":"Succeed", "type":type, "content":content}
            {
                mb.Dismiss();
                // A success reply lacking either type or content is treated as a bad code, and
                // nothing is stored.
                if (res.ContainsKey("type") && res.ContainsKey("content"))
                {
                    string type = res["type"].ToString();
                    string content = res["content"].ToString();
                    switch (type)//B for Bit; I for Item; R for Rank; P for Package.
                    {
                        // Content must parse as an int, or the generic error is shown. The record
                        // is saved with Finished false before the commit, so if the commit never
                        // completes, checkAllLocalRecord can retry it.
                        case "B":
                            int bits = 0;
                            if(int.TryParse(content, out bits))
                            {
                                PurchaseRecord pr = CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.MakeRecord();
                                pr.ItemSku = code;
                                pr.OrderID = orderID;
                                pr.ShopType = EShopType.CODE;
                                pr.ItemType = EShopItemType.BITS;
                                pr.Content = content;
                                pr.Finished = false;
                                CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.Add(pr);
                                CGlobalMgr.SaveMgr.Save();

                                codeCommit(code, orderID);
                            }
                            else
                            {
                                CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_code_error"));
                            }
                            break;
                        case "I":
                            // The exact content "Premium" is handled before any avatar lookup, so
                            // it never needs an avatar entry.
                            if (content=="Premium")
                            {

                                PurchaseRecord pr = CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.MakeRecord();
                                pr.ItemSku = code;
                                pr.OrderID = orderID;
                                pr.ShopType = EShopType.CODE;
                                pr.ItemType = EShopItemType.PREMIUM;
                                pr.Content = content;
                                pr.Finished = false;
                                CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.Add(pr);
                                CGlobalMgr.SaveMgr.Save();

                                codeCommit(code, orderID);
                            }
                            else
                            {
                                // Any other item content is treated as an avatar key. A null
                                // result means an unknown item, so no record is made.
                                CAvatorList.AvatorInfo ava = CAvatorList.g_avatorList[content];
                                if (ava == null)
                                {
                                    CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_code_error"));
                                }
                                else
                                {
                                    PurchaseRecord pr = CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.MakeRecord();
                                    pr.ItemSku = code;
                                    pr.OrderID = orderID;
                                    pr.ShopType = EShopType.CODE;
                                    pr.ItemType = EShopItemType.ITEM;
                                    pr.Content = content;
                                    pr.Finished = false;
                                    CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.Add(pr);
                                    CGlobalMgr.SaveMgr.Save();

                                    codeCommit(code, orderID);
                                }
                            }
                            break;
                        // Same as the bits case: content must be an integer rank or the code is
                        // rejected.
                        case "R":
                            int ranks = 0;
                            if (int.TryParse(content, out ranks))
                            {
                                PurchaseRecord pr = CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.MakeRecord();
                                pr.ItemSku = code;
                                pr.OrderID = orderID;
                                pr.ShopType = EShopType.CODE;
                                pr.ItemType = EShopItemType.RANK;
                                pr.Content = content;
                                pr.Finished = false;
                                CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.Add(pr);
                                CGlobalMgr.SaveMgr.Save();

                                codeCommit(code, orderID);
                            }
                            else
                            {
                                CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_code_error"));
                            }
                            break;
                        // Accepted only when the package map knows this content. An unrecognised
                        // type letter matches no case, so nothing is stored and no message is
                        // shown.
                        case "P":
                            if (CGameSetting.getPackageMap(content) != null)
                            {
                                PurchaseRecord pr = CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.MakeRecord();
                                pr.ItemSku = code;
                                pr.OrderID = orderID;
                                pr.ShopType = EShopType.CODE;
                                pr.ItemType = EShopItemType.PACKAGE;
                                pr.Content = content;
                                pr.Finished = false;
                                CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.Add(pr);
                                CGlobalMgr.SaveMgr.Save();

                                codeCommit(code, orderID);
                            }
                            else
                            {
                                CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_code_error"));
                            }
                            break;
                    }
                }
                else
                {
                    CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_code_error"));
                }
            }
        }
        else  //connection error
        {
            mb.Dismiss();
            CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_code_error"));
        }
    }

    /// <summary>
    /// Same validation as codeEntry. Upper-casing again leaves an already upper-cased sku
    /// unchanged, so the commit still matches the stored record.
    /// </summary>
    public void codeCommit(string code, string orderID)
    {
        if (!String.IsNullOrEmpty(code))
        {
            Regex regex = new Regex("^[a-zA-Z0-9]*$");
            if (regex.IsMatch(code))
            {
                if (CNetwork.isNetworkConnected())
                {
                    CGlobalMgr.get().StartCoroutine(codeCommitCorotine(code.ToUpper(), orderID));
                }
                else
                {
                    CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_network_error"));
                }
            }
            else
            {
                CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_entry_format_error"));
            }
        }
        else
        {
            CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_entry_format_error"));
        }
    }
    /// <summary>
    /// Sends the commit request. On "Succeed" it grants the first pending record with this code and
    /// order id, then saves locally and to the network. Error replies map to the same messages as
    /// in the entry step.
    /// </summary>
    IEnumerator codeCommitCorotine(string code, string orderID)
    {
        CUI_MessageBox mb = CUILayer.MessageBoxNoBtn(CMultiLangMgr.getString("_mess_wait"));
        string url = string.Format(commitCodeUrl, code, orderID);
        WWW www = new WWW(url);

        yield return www;

        if (String.IsNullOrEmpty(www.error))
        {
            var res = Json.Deserialize(www.text) as Dictionary<string, object>;
            if (res.ContainsKey("error"))
            {
                mb.Dismiss();
                string err = res["error"].ToString();
                switch (err)
                {
                    case "Server Maintenance":
                        CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_server_maintenance"));
                        break;
                    case "Code Invalid":
                        CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_entry_format_error"));
                        break;
                    case "Code Used":  //Code used
                        CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_code_used"));
                        break;
                    case "Code Invalid Or Used":  //Code inalid or used, can not distinguish
                        CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_code_used_or_error"));
                        break;
                    default:
                        CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_code_error"));
                        break;
                }
            }
            else
            {
                mb.Dismiss();
                // Only an explicit result of "Succeed" counts. A reply with neither error nor that
                // result shows the generic error and leaves the record pending.
                if(res.ContainsKey("result") && res["result"].ToString() == "Succeed")
                {
                    foreach (PurchaseRecord pr in CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.records)
                    {
                        // A record already finished is skipped, so a repeated commit for the same
                        // code grants nothing twice.
                        if(!pr.Finished && pr.ItemSku == code && pr.OrderID == orderID)
                        {
                            switch (pr.ItemType)
                            {
                                case EShopItemType.BITS:
                                    int b = 0;
                                    // If the stored content no longer parses, the record stays
                                    // unfinished and nothing is granted.
                                    if (int.TryParse(pr.Content, out b))
                                    {
                                        pr.Finished = true;
                                        // Bits are added to the current total, e.g. 120 held plus
                                        // a 50 code gives 170.
                                        CGlobalMgr.SaveMgr.saveData.PlayerInfo.Bits += b;
                                        CGlobalMgr.SaveMgr.Save();

                                        string mess = string.Format(CMultiLangMgr.getString("_mess_code_added_bit"), b);
                                        CUILayer.MessageBoxOK(mess);
                                    }
                                    break;
                                case EShopItemType.PACKAGE:
                                    if (CGameSetting.getPackageMap(pr.Content) != null)
                                    {
                                        pr.Finished = true;
                                        CGlobalMgr.SaveMgr.Save();

                                        // The package is looked up again here only to get its
                                        // display name.
                                        string n = CGameSetting.getPackageMap(pr.Content).packageName;
                                        string mess = string.Format(CMultiLangMgr.getString("_mess_code_added_package"), n);
                                        CUILayer.MessageBox(
                                            mess, CUI_MessageBox.MB_Type.OK,
                                            (mmb, yes) =>
                                            {
                                                mmb.Dismiss();
                                                // After the message is closed, the free-play page is
                                                // reloaded if it is the current page, so the newly
                                                // granted content is shown.
                                                if (CGlobalMgr.get().page == CGlobalMgr.Page.FREE_PLAY)
                                                {
                                                    CGlobalMgr.FreePlay.load(CSingleton<CFreePlaySceneMgr>.InstanceGameObject, CGlobalMgr.FreePlay.get().pageType, null, false, null);
                                                }
                                            });
                                    }
                                    break;
                                case EShopItemType.RANK:
                                    int r = 0;
                                    if (int.TryParse(pr.Content, out r))
                                    {
                                        pr.Finished = true;
                                        // A rank code only raises the rank: with rank 5 held, a
                                        // code worth 3 leaves it at 5, while one worth 8 sets it
                                        // to 8.
                                        if (r > CGlobalMgr.SaveMgr.saveData.PlayerInfo.Rank)
                                        {
                                            CGlobalMgr.SaveMgr.saveData.PlayerInfo.Rank = r;
                                        }
                                        CGlobalMgr.SaveMgr.Save();

                                        string mess = CMultiLangMgr.getString("_mess_code_added_rank");
                                        CUILayer.MessageBoxOK(mess);
                                    }
                                    break;
                                case EShopItemType.PREMIUM:
                                    pr.Finished = true;
                                    CGlobalMgr.SaveMgr.saveData.PlayerInfo.FullVersion = CGlobalMgr.SaveMgr.saveData.PlayerInfo.FULL;
                                    CGlobalMgr.SaveMgr.Save();

                                    string premiumMess = CMultiLangMgr.getString("_mess_code_added_premium");
                                    CUILayer.MessageBoxOK(premiumMess);
                                    break;
                                case EShopItemType.ITEM:
                                    // The record is finished and saved even when the avatar can no
                                    // longer be found. In that case the message shows an empty
                                    // item name.
                                    pr.Finished = true;
                                    CGlobalMgr.SaveMgr.Save();
                                    string itemname = string.Empty;
                                    CAvatorList.AvatorInfo ava = CAvatorList.g_avatorList[pr.Content];
                                    if (ava != null)
                                    {
                                        itemname = ava.name;
                                    }

                                    string itemMess = string.Format(CMultiLangMgr.getString("_mess_code_added_item"), itemname);
                                    CUILayer.MessageBox(
                                            itemMess, CUI_MessageBox.MB_Type.OK,
                                            (bmb, yes) =>
                                            {
                                                bmb.Dismiss();
                                                if (CGlobalMgr.get().page == CGlobalMgr.Page.FREE_PLAY)
                                                {
                                                    CGlobalMgr.FreePlay.load(CSingleton<CFreePlaySceneMgr>.InstanceGameObject, CGlobalMgr.FreePlay.get().pageType, null, false, null);
                                                }
                                            });
                                    break;
                            }
                            // Leaves the foreach after the first matching record, whichever branch
                            // ran.
                            break;
                        }
                    }

                    // This runs after the loop even when no record matched, so every successful
                    // commit triggers a network save and a player-info upload.
                    CGlobalMgr.NetworkSave.Save(ENetworkSource.LOCAL_OR_REMOTE, ENetworkSaveAction.WRITE, true, null);
                    CGlobalMgr.Server.UploadPlayerInfoWithCB(true, false, r =>
                    {
                    });
                }
                else
                {
                    CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_code_error"));
                }
            }
        }
        else  //connection error
        {
            mb.Dismiss();
            CUILayer.MessageBoxOK(CMultiLangMgr.getString("_error_code_error"));
        }
    }

    /// <summary>
    /// Retries every unfinished code record. Each call starts its own coroutine and wait box, so
    /// several pending records send several requests at once.
    /// </summary>
    public void checkAllLocalRecord()
    {
        foreach(PurchaseRecord pr in CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.records)
        {
            if(!pr.Finished && pr.ShopType == EShopType.CODE)
            {
                codeCommit(pr.ItemSku, pr.OrderID);
            }
        }
    }
}
