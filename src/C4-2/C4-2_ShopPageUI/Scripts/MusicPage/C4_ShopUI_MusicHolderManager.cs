/*
 * Gathers on one game object the references a single music entry uses, covering audio playback,
 * its data, icon sprite, name and price display, level control and buttons. Four of them are
 * hidden from the Inspector, so they cannot be wired there by hand.
 */
using UnityEngine;

public class C4_ShopUI_MusicHolderManager : MonoBehaviour
{
    [HideInInspector] public C4_ShopUI_AudioPlayersHolder audioPlayersHolder;
    [HideInInspector] public C4_ShopUI_MusicDataHolder musicDataHolder;
    [HideInInspector] public C4_Shop_UI_AudioPlayer audioPlayer;
    [HideInInspector] public C4_ShopUI_SongIconSwitchSprite switchSpriteScript;
    public C4_ShopUI_SetNameTextMesh setNameTextMeshScript;
    public C4_ShopUI_SetNameSprite setNameSpriteScript;
    public C4_ShopUI_SetPriceTypeIcon setPriceTypeIconScript;
    public C4_ShopUI_SetPriceString setPriceStringScript;
    public C4_ShopUI_MusicLevelController musicLevelController;
    public C4_ShopUI_MusicPrefabButtonReference musicPrefabbuttonsRef;
}
