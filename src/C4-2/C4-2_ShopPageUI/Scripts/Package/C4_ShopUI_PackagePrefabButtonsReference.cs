/*
 * Turns a package card's buy and detail button presses into events that carry the card's package
 * data, read from its data holder.
 */
using UnityEngine;

public class C4_ShopUI_PackagePrefabButtonsReference : MonoBehaviour
{
    /// <summary>
    /// Shared signature for package card events; the package animator's onCollapse event uses it as
    /// well.
    /// </summary>
    public delegate void OnPackageButtonPressEvent(C4_ShopUI_PackageDataScriptableObject packageData);
    /// <summary>
    /// Hidden in the Inspector, so it is assigned from code. Both press handlers read the package
    /// data through it, so it must be set before the first press.
    /// </summary>
    [HideInInspector]
    public C4_ShopUI_PackageDataHolder dataHolder;
    
    public Transform buyButtonHolder;
    public Transform detailButtonHolder;
    public Transform detailButtonBackHolder;
    
    public event OnPackageButtonPressEvent onBuyButtonPressEvent;
    public event OnPackageButtonPressEvent onDetailButtonPressEvent;
    
    public TextMesh priceString;
    public TextMesh nameTextMesh;
    public SpriteRenderer nameSprite;
    public SpriteRenderer[] songNames;
    
    /// <summary>
    /// Subscribes once. GetComponentInChildren finds only active CUI_Button components, so each
    /// holder needs an active button when Start runs.
    /// </summary>
    void Start()
    {
        var buyButton = buyButtonHolder.GetComponentInChildren<CUI_Button>();
        var detailButton = detailButtonHolder.GetComponentInChildren<CUI_Button>();
        
        buyButton.onPressedEvent += BuyButton_onPressedEvent;
        detailButton.onPressedEvent += DetailButton_onPressedEvent;
    }

    private void DetailButton_onPressedEvent()
    {
        // Throws NullReferenceException when no listener is subscribed to the event.
        onDetailButtonPressEvent.Invoke(dataHolder.packageDataScriptableObject);
    }

    private void BuyButton_onPressedEvent()
    {
        onBuyButtonPressEvent.Invoke(dataHolder.packageDataScriptableObject);
    }
}
