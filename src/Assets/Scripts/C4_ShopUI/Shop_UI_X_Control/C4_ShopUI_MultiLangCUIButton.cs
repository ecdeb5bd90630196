/*
 * Swaps a CUI_Button's up and down sprites whenever the language manager raises onChangeLang. It
 * picks the first buttonSpriteSet entry whose lang matches the manager's current LanguageOption.
 * The handler is added in Start and removed in OnDestroy.
 */
using UnityEngine;

public class C4_ShopUI_MultiLangCUIButton : MonoBehaviour
{
  [System.Serializable]
  public class MultiLangCUIButtonData
  {
    [SerializeField]
    public C4_ShopUI_MultiLangManager.Language lang;

    [SerializeField]
    public Sprite upSprite;

    [SerializeField]
    public Sprite downSprite;
  }

  public MultiLangCUIButtonData[] buttonSpriteSet;

  CUI_Button _CUI_Button;
  // Use this for initialization
  void Start()
  {
    _CUI_Button = this.GetComponent<CUI_Button>();

    C4_ShopUI_MultiLangManager.Instance.onChangeLang += this.setSpriteToNewLang;
  }

  void OnDestroy()
  {
    // Skips unsubscribing when no manager instance remains.
    if (C4_ShopUI_MultiLangManager.Instance != null)
      C4_ShopUI_MultiLangManager.Instance.onChangeLang -= this.setSpriteToNewLang;
  }

  void setSpriteToNewLang()
  {
    C4_ShopUI_MultiLangManager.Language targetLang = C4_ShopUI_MultiLangManager.Instance.LanguageOption;

    foreach (MultiLangCUIButtonData buttonSpriteData in this.buttonSpriteSet)
    {
      if (buttonSpriteData.lang == targetLang)
      {
        _CUI_Button.setSprite(buttonSpriteData.upSprite, buttonSpriteData.downSprite);
        return;
      }
    }

    // Reached only when no entry matches; the button keeps its current sprites.
    Debug.LogError("New lang sprite data not found!!!");
  }
}
