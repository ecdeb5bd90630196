/*
 * Picks this object's sprite from spriteSet to match the language held by
 * C4_ShopUI_MultiLangManager, once in Start and again whenever that manager raises onChangeLang.
 */
using UnityEngine;

/// <summary>
/// grab lang and set sprite once at start
/// </summary>
public class C4_ShopUI_MultiLangSprite : MonoBehaviour
{
  [System.Serializable]
  public class MultiLangSpriteData
  {
    public C4_ShopUI_MultiLangManager.Language lang;
    public Sprite sprite;
  }

  public MultiLangSpriteData[] spriteSet;

  SpriteRenderer spriteRenderer;

  void Awake()
  {
    this.spriteRenderer = this.GetComponent<SpriteRenderer>();

    // The handler is hooked up in Awake, after spriteRenderer is cached, so a language change
    // raised before Start still finds the renderer.
    C4_ShopUI_MultiLangManager.Instance.onChangeLang += this.setSpriteToNewLang;
  }

  void Start()
  {
    this.setSpriteToNewLang();
  }

  void setSpriteToNewLang()
  {
    C4_ShopUI_MultiLangManager.Language targetLang = C4_ShopUI_MultiLangManager.Instance.LanguageOption;

    // The first entry whose lang matches wins, and later entries for the same language are
    // ignored.
    foreach(MultiLangSpriteData spriteData in this.spriteSet)
    {
      if(spriteData.lang == targetLang)
      {
        this.spriteRenderer.sprite = spriteData.sprite;
        return;
      }
    }

    Debug.LogError(this.gameObject.name + ": New lang button sprite not found!!!");
  }
}
