/*
 * Shows the buy-to-unlock badge on PURCHASE song covers, using the matching package's lock sprite,
 * and opens that package in the shop after the player confirms.
 */
using UnityEngine;

public class CFP_CoverType_Shop : MonoBehaviour
{
    [SerializeField]
    private CFP_Cover_IconBtn btn;

    [SerializeField]
    private SpriteRenderer sp;

    public string packageName;

	// Use this for initialization
	private void Start ()
    {
        btn.onPressed = delegate()
        {
            CUILayer.MessageBox(CMultiLangMgr.getString("_mess_go_to_shop"), CUI_MessageBox.MB_Type.YES_NO, delegate(CUI_MessageBox mb, CUI_MessageBox.MB_ActionType yes) {
				if (yes == CUI_MessageBox.MB_ActionType.YES){
					CGlobalMgr.Shop.loadAndOpenPackage(CSingleton<CFreePlaySceneMgr>.InstanceGameObject, null, null, packageName);
				}
                mb.Dismiss();
			});
        };
	}
	
    public void setSongData(CSongList.SongType t, CSongList.SongData data)
    {
        if (t != CSongList.SongType.PURCHASE)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);

        // Scans every package without stopping, so the last match supplies the sprite; with no
        // match the previous sprite stays.
        for (int i = 0; i < CSongPackageList.g_packageList.packages.Count; ++i)
        {
            if (CSongPackageList.g_packageList.packages[i].packageID == data.Package)
            {
                sp.sprite = CSongPackageList.g_packageList.packages[i].FPLockPackageSprite;
            }
        }

        // Stored so the shop button opens the package of the song shown last.
        packageName = data.Package;
    }
}
