/*
 * Fills one shop row from a SKU: the bit count, the price and currency, and the buy button's press
 * handler. When the SKU is empty or the shop manager has no details for it, setPrice hides both
 * the price and the currency.
 */
using UnityEngine;

public class CShop_Bit_Column : MonoBehaviour
{
    public CNumberView bit;
    public CNumberView price;
    public CUI_Button buy_btn;
    public TextMesh currency;

    /// <summary>
    /// Stays empty until set is called, so setPrice called before then hides the price and
    /// currency.
    /// </summary>
    private string sku = string.Empty;

    public void set(string sku, CUI_Button.OnPressed pressed)
    {
        this.sku = sku;
        bit.number = CShopMgr.SkuToBitCount(sku).ToString();
        setPrice();
        buy_btn.onPressedEvent += pressed;
    }

    public void setPrice()
    {
        if (string.IsNullOrEmpty(sku))
        {
            currency.gameObject.SetActive(false);
            price.gameObject.SetActive(false);
            return;
        }

        currency.gameObject.SetActive(true);
        price.gameObject.SetActive(true);

        var skuItem = CGlobalMgr.ShopMgr.GetSKUDetailBySKU(sku);
        if (skuItem != null)
        {
            price.number = skuItem.price.ToString();
            currency.text = skuItem.currency;
        }
        else
        {
            currency.gameObject.SetActive(false);
            price.gameObject.SetActive(false);
        }
    }
}
