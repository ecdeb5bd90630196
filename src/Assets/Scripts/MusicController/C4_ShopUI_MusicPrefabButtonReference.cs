/*
 * Relays presses of the CUI_Button under buyButtonHolder as onBuyButtonPressEvent with this
 * entry's music data; the event is raised without a null check, so it needs a subscriber.
 */
using UnityEngine;

public class C4_ShopUI_MusicPrefabButtonReference : MonoBehaviour {

	[HideInInspector]
	public C4_ShopUI_MusicDataHolder dataHolder;
	public Transform buyButtonHolder;
	public delegate void OnMusicButtonPressEvent(C4_ShopUI_MusicDataScriptableObject musicData);
	public event OnMusicButtonPressEvent onBuyButtonPressEvent;

	void Start()
	{
		CUI_Button buyButton = buyButtonHolder.GetComponentInChildren<CUI_Button> ();
		buyButton.onPressedEvent += BuyButton_onPressedEvent;
	}

	private void BuyButton_onPressedEvent()
	{
		onBuyButtonPressEvent ((dataHolder.musicDataScriptableObject));
	}
}
