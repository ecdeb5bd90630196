/*
 * Relays presses of an item card's buy and detail buttons as events that carry that item's data
 * object, so listeners learn which item was chosen. Start finds the first CUI_Button under each
 * holder and subscribes to it.
 */
using UnityEngine;

public class C4_ShopUI_ItemPrefabButtonsReference : MonoBehaviour
{
    public delegate void OnItemButtonPressEvent(
        C4_ShopUI_ItemDataScriptableObject itemData);
    /// <summary>
    /// Hidden from the Inspector, so it must be assigned from code before any button press reads
    /// its item data.
    /// </summary>
    [HideInInspector]
    public C4_ShopUI_ItemDataHolder dataHolder;
    
    public Transform buyButtonHolder;
    public Transform detailButtonHolder;
    public Transform detailButtonBackHolder;
    
    public event OnItemButtonPressEvent onBuyButtonPressEvent;
    public event OnItemButtonPressEvent onDetailButtonPressEvent;
    
    void Start()
    {
        var buyButton = buyButtonHolder.GetComponentInChildren<CUI_Button>();
        var detailButton = detailButtonHolder.GetComponentInChildren<CUI_Button>();
        
        buyButton.onPressedEvent += BuyButton_onPressedEvent;
        detailButton.onPressedEvent += DetailButton_onPressedEvent;
    }

    private void DetailButton_onPressedEvent()
    {
        onDetailButtonPressEvent.Invoke(dataHolder.itemDataScriptableObject);
    }

    private void BuyButton_onPressedEvent()
    {
        onBuyButtonPressEvent.Invoke(dataHolder.itemDataScriptableObject);
    }
}
