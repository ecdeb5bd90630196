/*
 * Forwards presses of the CUI_Button found under buyButtonHolder as onBuyButtonPressEvent,
 * carrying dataHolder's bit data; dataHolder is hidden in the inspector, so it is assigned from
 * code.
 */
using UnityEngine;

public class C4_ShopUI_BitPrefabButtonsReference : MonoBehaviour
{
    public delegate void OnBitButtonPressEvent(C4_ShopUI_BitDataScriptableObject bitData);

    public event OnBitButtonPressEvent onBuyButtonPressEvent;

    [HideInInspector]
    public C4_ShopUI_BitDataHolder dataHolder;

    public Transform buyButtonHolder;

    // Use this for initialization
    void Start()
    {
        CUI_Button buyButton = buyButtonHolder.GetComponentInChildren<CUI_Button>();
        buyButton.onPressedEvent += this.BuyButton_onPressedEvent;

    }

    void BuyButton_onPressedEvent()
    {
        this.onBuyButtonPressEvent(this.dataHolder.bitDataScriptableObject);
    }
}
