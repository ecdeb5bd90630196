/*
 * Shows the share-to-unlock option on a song cover for SHARE_FB songs. Pressing the Android button
 * asks for confirmation and then opens the share dialog. A successful Facebook or Twitter share
 * writes a finished SHARE purchase record, saves, reports an achievement and switches the linked
 * cover to either playable or downloadable. The share callbacks act on the songData stored by
 * setSongData.
 */
using UnityEngine;

public class CFP_CoverType_Share : MonoBehaviour
{
    [SerializeField]
    private CFP_Cover_IconBtn AndBtn;

    [SerializeField]
    private CFP_Cover_IconBtn iOSBtn;

    private CFP_Cover_IconBtn btn;

    [SerializeField]
    private GameObject Dialog;

    [SerializeField]
    private CUI_Button FacebookBtn;

    [SerializeField]
    private CUI_Button TwitterBtn;

    [SerializeField]
    private CUI_Button ShareCancel;

    private CSongList.SongData songData;

    [SerializeField]
    private CFP_Cover cover;
    // Use this for initialization
    void Start()
    {
		// Only the Android button is used: the iOS one is hidden and btn points at AndBtn.
		iOSBtn.gameObject.SetActive(false);

		AndBtn.gameObject.SetActive(true);
		btn = AndBtn;

        btn.onPressed = delegate ()
        {
            CUILayer.MessageBox(CMultiLangMgr.getString("_mess_unlock_by_share"), CUI_MessageBox.MB_Type.YES_NO, delegate (CUI_MessageBox mb, CUI_MessageBox.MB_ActionType yes)
            {
                if (yes == CUI_MessageBox.MB_ActionType.YES)
                {
                    Dialog.SetActive(true);
                }
                // The box is dismissed whichever answer is chosen; only YES opens the dialog.
                mb.Dismiss();
            });
        };

        FacebookBtn.onPressedEvent += delegate ()
        {
            // The callback gets whether the share succeeded; a false result changes nothing.
            CFacebook.ShareLink(delegate (bool result)
            {
                if (result)
                {
                    // The record is added to the list before its fields are filled, and Save runs
                    // only after every field is set.
                    CSaveFactory2.PurchaseRecord pr = CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.MakeRecord();
                    CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.Add(pr);
                    pr.ShopType = EShopType.SHARE;
                    pr.Finished = true;
                    pr.ItemType = EShopItemType.PACKAGE;
                    // The order ID is the record's own Time value turned into text.
                    pr.OrderID = "" + pr.Time;
                    pr.ItemSku = "ShareToGetVol1";
                    pr.Content = "Phase1Share";
                    CGlobalMgr.SaveMgr.Save();
                    {//Report to google play
                        CSocial.g_instance.reportAchievement("ACHIEVEMENT_ID_PLACEHOLDER");
                    }

                    // A downloaded song becomes playable at once, with the NONE type and the start
                    // overlay shown; otherwise the cover switches to the download state.
                    if (CGlobalMgr.AssetBundleManagerUI.IsSongDownloaded(songData))
                    {
                        cover.startOverlay.SetActive(true);
                        cover.setInfo(CSongList.SongType.NONE, songData);
                    }
                    else
                    {
                        cover.setInfo(CSongList.SongType.DOWNLOAD, songData);
                    }
                }
            });
        };
        TwitterBtn.onPressedEvent += delegate ()
        {
            CTwitter.ShareLink(delegate (bool result)
            {
                if (result)
                {
                    CSaveFactory2.PurchaseRecord pr = CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.MakeRecord();
                    CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.Add(pr);
                    pr.ShopType = EShopType.SHARE;
                    pr.Finished = true;
                    pr.ItemType = EShopItemType.PACKAGE;
                    pr.OrderID = "" + pr.Time;
                    // This is the same record as the Facebook path, except that no ItemSku is
                    // assigned here.
                    pr.Content = "Phase1Share";
                    CGlobalMgr.SaveMgr.Save();
                    {//Report to google play
                        CSocial.g_instance.reportAchievement("ACHIEVEMENT_ID_PLACEHOLDER");
                    }

                    if (CGlobalMgr.AssetBundleManagerUI.IsSongDownloaded(songData))
                    {
                        cover.startOverlay.SetActive(true);
                        cover.setInfo(CSongList.SongType.NONE, songData);
                    }
                    else
                    {
                        cover.setInfo(CSongList.SongType.DOWNLOAD, songData);
                    }
                }

            });
        };
        ShareCancel.onPressedEvent += delegate()
        {
            // Cancel only hides the dialog; nothing is recorded.
            Dialog.SetActive(false);
        };
    }

    /// <summary>
    /// Sets the song data.
    /// </summary>
    /// <param name="t">T.</param>
    /// <param name="data">Data.</param>
    public void setSongData(CSongList.SongType t, CSongList.SongData data)
    {
        // Other song types hide this badge and leave songData as it was.
        if (t != CSongList.SongType.SHARE_FB)
        {
            gameObject.SetActive(false);
            return;
        }
        songData = data;
        gameObject.SetActive(true);
    }
}
