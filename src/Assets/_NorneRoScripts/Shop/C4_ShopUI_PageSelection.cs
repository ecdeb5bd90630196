/*
 * Drives a four-page shop screen: tab buttons set ActivePage, and every frame each visual eases
 * toward the state that page implies. Setting ActivePage does nothing while
 * SetEnableSwitchPage(false) has locked switching. A real change stops the shop audio players and
 * resumes background music through the audio manager. Update then moves the page strip and
 * highlight light, and adjusts overlay heights, label heights and label alpha, all with the same
 * Lerp factor, so nothing snaps.
 */
using UnityEngine;

public class C4_ShopUI_PageSelection : CSingleton<C4_ShopUI_PageSelection>
{
    public enum Page { Package, Item, Music, Bit }

    private Page _activePage;
    public Page ActivePage
    {
        get
        {
            return _activePage;
        }

        set
        {
            // While locked, every assignment is refused and logged, even one that repeats the
            // current page.
            if (!enableSwitchPage)
            {
                UnityEngine.Debug.Log("Switch page locked");
                return;
            }

            // Only a real change stops the audio, so pressing the active tab again leaves playback
            // running.
            if (value != _activePage)
            {
                _activePage = value;

                CSingleton<C4_Shop_UI_AudioManager>.Instance.StopAllAudioPlayerAndContinueBGM();
            }
        }
    }

    private bool enableSwitchPage = true;

    public GameObject pageRoot;

    public GameObject packageOverlay;

    public GameObject itemOverlay;

    public GameObject musicOverlay;

    public GameObject bitOverlay;

    public GameObject movingLight;
    
    public GameObject packageWordOn;
    public GameObject packageWordOff;

    public GameObject itemWordOn;
    public GameObject itemWordOff;

    public GameObject musicWordOn;
    public GameObject musicWordOff;

    public GameObject bitWordOn;
    public GameObject bitWordOff;

    /// <summary>
    /// World Y targets for the 'on' labels: the active page's label rises toward selectedWorldY and
    /// the others settle at notSelectedWorldY.
    /// </summary>
    public float selectedWorldY = 870;
    public float notSelectedWorldY = 830;

    /// <summary>
    /// Each frame covers deltaTime*10 of the remaining gap, so at 60 fps that is about 1/6 of it.
    /// Lerp clamps the factor to 1, so when deltaTime is 0.1 or more the value snaps.
    /// </summary>
    float updateSpeed = 10;

    /// <summary>
    /// Each overlay must hold a C4_UI_buttonEvent on itself or a child. The handlers go through the
    /// ActivePage setter, so the lock and the audio stop apply to clicks.
    /// </summary>
    void Start()
    {
        packageOverlay.GetComponentInChildren<C4_UI_buttonEvent>().onPressedEvent += () =>
        {
            ActivePage = Page.Package;
        };

        itemOverlay.GetComponentInChildren<C4_UI_buttonEvent>().onPressedEvent += () =>
        {
            ActivePage = Page.Item;
        };

        musicOverlay.GetComponentInChildren<C4_UI_buttonEvent>().onPressedEvent += () =>
        {
            ActivePage = Page.Music;
        };

        bitOverlay.GetComponentInChildren<C4_UI_buttonEvent>().onPressedEvent += () =>
        {
            ActivePage = Page.Bit;
        };
    }

    /// <summary>
    /// Every step reads ActivePage fresh, so a page change reaches all visuals in the same frame.
    /// </summary>
    void Update()
    {
        updateMovingLightPositionX();

        update4PageOverLayScaleY();

        updateWordsPositionYAndAlpha();

        updatePageRootPosition();
    }

    public void SetEnableSwitchPage(bool enableSwitchPage)
    {
        this.enableSwitchPage = enableSwitchPage;
    }

    /// <summary>
    /// Pages sit 1920 units apart in x, and the root slides left one width per page; for example,
    /// Music targets x = -3840. y and z keep their current values.
    /// </summary>
    void updatePageRootPosition()
    {
        Vector3 targetPosition = pageRoot.transform.position;
        
        switch (ActivePage)
        {
            case Page.Package:
                targetPosition.x = 0;
                break;
            case Page.Item:
                targetPosition.x = -1920;
                break;
            case Page.Music:
                targetPosition.x = -3840;
                break;
            case Page.Bit:
                targetPosition.x = -5760;
                break;
            default:
                break;
        }
        
        pageRoot.transform.position = Vector3.Lerp(pageRoot.transform.position, targetPosition, Time.deltaTime * updateSpeed);
    }
    
    /// <summary>
    /// Only the 'on' labels move in y. 'On' and 'off' labels fade in opposite directions, so the
    /// active tab shows its on label and the rest show their off labels.
    /// </summary>
    void updateWordsPositionYAndAlpha()
    {
        updateTransformPositionYAccordingToPage(packageWordOn, Page.Package);
        updateTransformPositionYAccordingToPage(itemWordOn, Page.Item);
        updateTransformPositionYAccordingToPage(musicWordOn, Page.Music);
        updateTransformPositionYAccordingToPage(bitWordOn, Page.Bit);

        updateSpriteRendererAlphaAccordingToPage(packageWordOn.GetComponent<SpriteRenderer>(), Page.Package);
        updateSpriteRendererAlphaAccordingToPage(itemWordOn.GetComponent<SpriteRenderer>(), Page.Item);
        updateSpriteRendererAlphaAccordingToPage(musicWordOn.GetComponent<SpriteRenderer>(), Page.Music);
        updateSpriteRendererAlphaAccordingToPage(bitWordOn.GetComponent<SpriteRenderer>(), Page.Bit);


        updateSpriteRendererAlphaAccordingToPage(packageWordOff.GetComponent<SpriteRenderer>(), Page.Package, false);
        updateSpriteRendererAlphaAccordingToPage(itemWordOff.GetComponent<SpriteRenderer>(), Page.Item, false);
        updateSpriteRendererAlphaAccordingToPage(musicWordOff.GetComponent<SpriteRenderer>(), Page.Music, false);
        updateSpriteRendererAlphaAccordingToPage(bitWordOff.GetComponent<SpriteRenderer>(), Page.Bit, false);
    }

    /// <summary>
    /// With showIfPageMatch false, the target is inverted so that a matching page fades to 0, and
    /// the first Lerp result is discarded.
    /// </summary>
    void updateSpriteRendererAlphaAccordingToPage(SpriteRenderer spriteRenderer, Page page, bool showIfPageMatch = true)
    {
        var targetAlpha = Mathf.Lerp(spriteRenderer.color.a, ActivePage == page ? 1 : 0, Time.deltaTime * updateSpeed);

        if (!showIfPageMatch)
            targetAlpha = Mathf.Lerp(spriteRenderer.color.a, ActivePage == page ? 0 : 1, Time.deltaTime * updateSpeed);

        var newColor = spriteRenderer.color;
        newColor.a = targetAlpha;
        spriteRenderer.color = newColor;

        disableSpriteRendererIfAlphaIsZero(spriteRenderer);
    }

    /// <summary>
    /// Only an alpha of exactly 0 disables the renderer. A fading alpha shrinks as a*(1-t) each
    /// frame, so the renderer stays enabled until the value rounds to 0 or a frame's factor clamps
    /// to 1.
    /// </summary>
    static void disableSpriteRendererIfAlphaIsZero(SpriteRenderer spriteRenderer)
    {
        if (spriteRenderer.color.a == 0)
            spriteRenderer.enabled = false;
        else
            spriteRenderer.enabled = true;
    }

    void updateTransformPositionYAccordingToPage(GameObject target, Page page)
    {
        var newPosition = target.transform.position;
        newPosition.y = calculatePageSwitchWords_WorldPositionY(page, newPosition.y);
        target.transform.position = newPosition;
    }

    /// <summary>
    /// Example: a label at 830 becomes active with deltaTime 0.016, giving Lerp(830, 870, 0.16) =
    /// 836.4.
    /// </summary>
    float calculatePageSwitchWords_WorldPositionY(Page targetPage, float currentPositionY)
    {
        var value = Mathf.Lerp(currentPositionY, ActivePage == targetPage ? selectedWorldY : notSelectedWorldY, Time.deltaTime * updateSpeed);

        return value;
    }

    /// <summary>
    /// The first SpriteRenderer in each overlay or its children grows in y toward 1 for the active
    /// page and shrinks toward 0 otherwise. The lookup runs twice per overlay because the scale is
    /// read and written in separate statements.
    /// </summary>
    void update4PageOverLayScaleY()
    {
        var newPackageOverlayScale = packageOverlay.GetComponentInChildren<SpriteRenderer>().gameObject.transform.localScale;

        newPackageOverlayScale.y = Mathf.Lerp(newPackageOverlayScale.y, ActivePage == Page.Package ? 1 : 0, Time.deltaTime * updateSpeed);

        packageOverlay.GetComponentInChildren<SpriteRenderer>().gameObject.transform.localScale = newPackageOverlayScale;

        var newItemOverlayScale = itemOverlay.GetComponentInChildren<SpriteRenderer>().gameObject.transform.localScale;

        newItemOverlayScale.y = Mathf.Lerp(newItemOverlayScale.y, ActivePage == Page.Item ? 1 : 0, Time.deltaTime * updateSpeed);

        itemOverlay.GetComponentInChildren<SpriteRenderer>().gameObject.transform.localScale = newItemOverlayScale;

        var newMusicOverlayScale = musicOverlay.GetComponentInChildren<SpriteRenderer>().gameObject.transform.localScale;

        newMusicOverlayScale.y = Mathf.Lerp(newMusicOverlayScale.y, ActivePage == Page.Music ? 1 : 0, Time.deltaTime * updateSpeed);

        musicOverlay.GetComponentInChildren<SpriteRenderer>().gameObject.transform.localScale = newMusicOverlayScale;

        var newBitOverlayScale = bitOverlay.GetComponentInChildren<SpriteRenderer>().gameObject.transform.localScale;

        newBitOverlayScale.y = Mathf.Lerp(newBitOverlayScale.y, ActivePage == Page.Bit ? 1 : 0, Time.deltaTime * updateSpeed);

        bitOverlay.GetComponentInChildren<SpriteRenderer>().gameObject.transform.localScale = newBitOverlayScale;
    }

    /// <summary>
    /// Tab centres start at 240 and sit 480 apart: 240, 720, 1200 and 1680. Only x is eased.
    /// </summary>
    void updateMovingLightPositionX()
    {
        float targetMovingLightPositionX = 0;
        switch (ActivePage)
        {
            case Page.Package:
                targetMovingLightPositionX = 240;
                break;
            case Page.Item:
                targetMovingLightPositionX = 720;
                break;
            case Page.Music:
                targetMovingLightPositionX = 1200;
                break;
            case Page.Bit:
                targetMovingLightPositionX = 1680;
                break;
            default:
                break;
        }

        var newTargetPosition = new Vector3(targetMovingLightPositionX, 
        movingLight.transform.position.y, 
        movingLight.transform.position.z);

        movingLight.transform.position = Vector3.Lerp(movingLight.transform.position, 
        newTargetPosition, Time.deltaTime * updateSpeed);
    }
}
