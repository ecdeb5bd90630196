/*
 * Holds the display text for one bit purchase, its amount label and its price label, on top of the
 * shared buyable asset base.
 */
using UnityEngine;

public class C4_ShopUI_BitDataScriptableObject : C4_ShopUI_BuyableScriptableObject
{
    #region Properties

    #endregion

    #region Inspector Variable

    [SerializeField]
    [Tooltip("text for bit description. e.g. 300Bit")]
    public string bitName;
    [Tooltip("price text for a bit purchase. e.g. HKD 270.00")]
    [SerializeField]
    public string bitPrice;

    #endregion

    #region Instance Variable

    #endregion

    #region Unity Callback Function (OnEnable(), OnDisable(), Update())

    #endregion

}
