using UnityEngine;
using System.Collections;

/*
 * there are four prototular of cover:
 * 1. package
 * 2. single
 * 3. item 
 * 4. music
 * 
 * since switching cover might take time, use a corotinue to do soft transition, each corotinue simple:
 * 1. load next cover in front of old cover (on top of old cover, smaller sortingLayer)
 * 2. fade up new, unfade out old
 * 3. unload old, all opacify new
 */
public class C4_ShopUI_BGCoverManager : CSingleton<C4_ShopUI_BGCoverManager> 
{
  public SpriteRenderer currentSpriteRenderer;
  public SpriteRenderer oldSpriteRenderer;

  //unity/second 每秒透明度變化上限
  //value 1 means unity disappear in one second
  public float coverFadeSpeed = 1f;

	void Start()
  {
    this.SwitchBackToDefaultShopCover();
	}

  public void SwitchTo(string BGCoverID)
  {
    // Cancels any switch still running so two fades never fight over the same renderers.
    this.StopAllCoroutines();
    // The old renderer shows whatever is current, even mid-fade, and the new sprite fades in over
    // it.
    this.oldSpriteRenderer.sprite = this.currentSpriteRenderer.sprite;

    StartCoroutine(this.loadNewCoverThenFadeIn(BGCoverID));
    StartCoroutine(this.fadeOutThenUnloadOldCover());
  }

  IEnumerator loadNewCoverThenFadeIn(string BGCoverID)
  {
    // The current renderer stays transparent while the new sprite loads.
    Color startColor = this.currentSpriteRenderer.color;

    startColor.a = 0f;
    this.currentSpriteRenderer.color = startColor;

    CLoadPkgMgr.CLoadPkgAsynOp<Sprite> loadClass = new CLoadPkgMgr.CLoadPkgAsynOp<Sprite>();

    yield return this.StartCoroutine(loadClass.getAsyn(BGCoverID));

    // A failed load falls back to the default shop cover.
    if(!loadClass.obj)
    {
      this.SwitchBackToDefaultShopCover();
      yield break;
    }

    this.currentSpriteRenderer.sprite = loadClass.obj;

    while (this.currentSpriteRenderer.color.a < 1f)
    {
      Color newColor = this.currentSpriteRenderer.color;

      // Each frame closes Time.deltaTime * coverFadeSpeed of the remaining gap, e.g. about a
      // sixtieth at speed 1 and 60 fps.
      newColor.a = Mathf.Lerp(newColor.a, 1f, Time.deltaTime * this.coverFadeSpeed) + Time.deltaTime * 0.001f;//the last part is to prevents stucking

      this.currentSpriteRenderer.color = newColor;

      yield return null;
    }

    Color finalColor = this.currentSpriteRenderer.color;
    finalColor.a = 1f;
    this.currentSpriteRenderer.color = finalColor;
  }

  IEnumerator fadeOutThenUnloadOldCover()
  {
    Color startColor = this.oldSpriteRenderer.color;

    startColor.a = 1f;
    this.oldSpriteRenderer.color = startColor;

    while (this.oldSpriteRenderer.color.a > 0f)
    {
      Color newColor = this.oldSpriteRenderer.color;

      newColor.a = Mathf.Lerp(newColor.a, 0f, Time.deltaTime * this.coverFadeSpeed) - Time.deltaTime * 0.001f;//the last part is to prevents stucking

      this.oldSpriteRenderer.color = newColor;

      yield return null;
    }

    Color finalColor = this.oldSpriteRenderer.color;
    finalColor.a = 0f;
    this.oldSpriteRenderer.color = finalColor;

    // The renderer drops its reference before the asset is unloaded.
    Sprite spriteToUnload = this.oldSpriteRenderer.sprite;
    this.oldSpriteRenderer.sprite = null;

    Resources.UnloadAsset(spriteToUnload);

    spriteToUnload = null;

    // Waits one frame after the explicit unload before sweeping unused assets.
    yield return null;

    Resources.UnloadUnusedAssets();
  } 

  public void SwitchBackToDefaultShopCover()
  {
    this.SwitchTo("Shop_Background");
  }
}
