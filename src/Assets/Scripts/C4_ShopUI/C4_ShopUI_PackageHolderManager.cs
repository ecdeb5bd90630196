/*
 * Groups references for a shop package entry: an Inspector-set button reference plus hidden audio
 * and data holders.
 */
using UnityEngine;

public class C4_ShopUI_PackageHolderManager : MonoBehaviour {

	[HideInInspector]
	public C4_ShopUI_AudioPlayersHolder audioPlayersHolder;

	[HideInInspector]
	public C4_ShopUI_PackageDataHolder packageDataHolder;

	[HideInInspector]
	public C4_Shop_UI_AudioPlayer[] audioPlayers;

	public C4_ShopUI_PackagePrefabButtonsReference packagePrefabButtonReference;

}
