/*
 * Animates an item card between a preview layout and a detail layout, in two coroutine phases each
 * way. Each phase eases positions and alpha by a fraction of the remaining gap every frame. Expand
 * stores the shared speed and runs expand, which lowers the line and buttons and fades the preview
 * text. It then runs expandPhase2, which fades the detail sprite and text in and re-enables
 * presses on the item page manager. The back button blocks presses and runs collapse, which swaps
 * the texts back, then collapsePhase2, which restores positions; onCollapse is raised between the
 * two.
 */
using System.Collections;
using UnityEngine;

public class C4_ShopUI_ItemPrefabAnimator : MonoBehaviour
{
    public GameObject bottomWhiteLine;
    public GameObject buyButton;
    public GameObject detailButton;
    public GameObject detailBackButton;
    public SpriteRenderer detailDescriptionSprite;
    public TextMesh detailDescriptionText;
    public TextMesh previewDescriptionText;
    
    /// <summary>
    /// Only Expand sets this, so collapse reuses the value from the last expand.
    /// </summary>
    private float speed;
    
    /// <summary>
    /// Carries the item data from the sibling buttons-reference component. Invoke throws
    /// NullReferenceException if nothing is subscribed.
    /// </summary>
    public event C4_ShopUI_ItemPrefabButtonsReference.OnItemButtonPressEvent onCollapse;
    
    /// <summary>
    /// Runs as a coroutine. The back button is found while it is still active, since
    /// GetComponentInChildren skips inactive objects by default, and it is hidden at the end of the
    /// first frame.
    /// </summary>
    private IEnumerator Start()
    {
        detailBackButton.GetComponentInChildren<CUI_Button>().onPressedEvent += actionToDetailBackButtonPress;
        yield return new WaitForEndOfFrame();
        detailBackButton.SetActive(false);
    }

    private void actionToDetailBackButtonPress()
    {
        //disablePressing / detailButton
        C4_ShopUI_ItemPageManager.Instance.setCanUserPress(false);
        StartCoroutine(collapse());
    }
    
    #region collapse
    
    /// <summary>
    /// The preview text is reactivated at alpha 0 before the loop so it fades in from transparent.
    /// The detail fades at the full speed factor but the preview at half, so with a factor of 0.1
    /// the preview alpha reaches only about 0.77 (0.862 * (1 - 0.95^44)) before it is set to 0.882
    /// below.
    /// </summary>
    private IEnumerator collapse()
    {
        previewDescriptionText.gameObject.SetActive(true);
        var newTextColor = previewDescriptionText.color;
        newTextColor.a = 0f;
        previewDescriptionText.color = newTextColor;
        float process = 0.0f;
        while (process < 0.99f)
        {
            fadeOutDescriptionSprite();

            fadeInPreviewText();
            
            process = Mathf.Lerp(process, 1.0f, Time.deltaTime * speed);
            yield return null;
        }
        
        // Once the detail is nearly transparent, its sprite is disabled and its text deactivated.
        // The preview alpha is then set to 0.882, above the 0.862 the fade aimed at.
        detailDescriptionSprite.enabled = false;
        detailDescriptionText.gameObject.SetActive(false);
        var previewTextFinalColor = previewDescriptionText.color;
        previewTextFinalColor.a = 0.882f;
        previewDescriptionText.color = previewTextFinalColor;

        // The first step of phase two runs synchronously here, before onCollapse handlers are
        // called.
        StartCoroutine(collapsePhase2());

        onCollapse.Invoke(GetComponent<C4_ShopUI_ItemPrefabButtonsReference>().dataHolder.itemDataScriptableObject);
        
    }

    private void fadeInPreviewText()
    {
        var newColor = previewDescriptionText.color;
        newColor.a = Mathf.Lerp(newColor.a, 0.862f, Time.deltaTime * speed/2.0f);
        previewDescriptionText.color = newColor;
    }

    /// <summary>
    /// Restores the detail button and its CUI_Button and hides the back button and its child. It
    /// then eases the line and buttons back to their compact y values and snaps them.
    /// </summary>
    private IEnumerator collapsePhase2()
    {
        float process = 0.0f;
        
        detailButton.SetActive(true);
        detailButton.GetComponentInChildren<CUI_Button>().setEnable(true);
            
        detailBackButton.SetActive(false);
        detailBackButton.transform.GetChild(0).gameObject.SetActive(false);
        
        while (process < 0.99f)
        {
            moveBottonWhiteLineToOriginal();

            moveBuyButtonToOriginal();

            moveDetailAndBackButtonToOriginal();

            process = Mathf.Lerp(process, 1.0f, Time.deltaTime * speed);
            yield return null;
        }

        finalize_collapsePhaseTwo();
    }
    
    /// <summary>
    /// Compact targets, matching the values the ToOriginal move methods ease toward (-138 and -72).
    /// </summary>
    private void finalize_collapsePhaseTwo()
    {
        var newPosition = bottomWhiteLine.transform.localPosition;
        newPosition.y = -138f;
        bottomWhiteLine.transform.localPosition = newPosition;
        
        newPosition = buyButton.transform.localPosition;
        newPosition.y = -72f;
        buyButton.transform.localPosition = newPosition;

        newPosition = detailBackButton.transform.localPosition;
        newPosition.y = -72f;
        detailBackButton.transform.localPosition = newPosition;
        detailButton.transform.localPosition = newPosition;
    }
    
    /// <summary>
    /// The detail button copies the back button's whole position, which keeps the two stacked.
    /// </summary>
    private void moveDetailAndBackButtonToOriginal()
    {
        var newPosition = detailBackButton.transform.localPosition;
        newPosition.y = Mathf.Lerp(newPosition.y, -72f, Time.deltaTime * speed);
        detailBackButton.transform.localPosition = newPosition;
        detailButton.transform.localPosition = newPosition;
    }

    private void moveBottonWhiteLineToOriginal()
    {
        var newPosition = bottomWhiteLine.transform.localPosition;
        newPosition.y = Mathf.Lerp(newPosition.y, -138f, Time.deltaTime * speed);
        bottomWhiteLine.transform.localPosition = newPosition;
    }

    private void moveBuyButtonToOriginal()
    {
        var newPosition = buyButton.transform.localPosition;
        newPosition.y = Mathf.Lerp(newPosition.y, -72f, Time.deltaTime * speed);
        buyButton.transform.localPosition = newPosition;
    }
    
    #endregion
    
    //-------------------------------------- Expand -------------------
    #region expand
    
    public void Expand(float speed)
    {
        // Speed is stored first because every later phase, collapse included, reads it. The detail
        // button is then swapped for the back button and its first child before expand starts.
        this.speed = speed;
        detailButton.SetActive(false);
        detailBackButton.SetActive(true);
        detailBackButton.transform.GetChild(0).gameObject.SetActive(true);

        StartCoroutine(expand());
    }

    /// <summary>
    /// First expand phase: lowers the line to -580 and both buttons to -500 while the preview text
    /// fades at a quarter of the speed. It then snaps the positions, deactivates the preview text
    /// and starts phase two.
    /// </summary>
    private IEnumerator expand()
    {
        var process = 0.0f;
        while (process < 0.99f)
        {
            moveBottomWhiteLineToBottom();

            moveBuyButtonDown();

            moveDetailBackButtonDown();

            fadeOutPreviewText();
            
            process = Mathf.Lerp(process, 1.0f, Time.deltaTime * speed);
            yield return null;
        }

        finalize_expand();

        StartCoroutine(expandPhase2());
    }

    private void fadeOutPreviewText()
    {
        var newColor = previewDescriptionText.color;
        newColor.a = Mathf.Lerp(newColor.a, 0f, Time.deltaTime * speed / 4f);
        previewDescriptionText.color = newColor;
    }

    /// <summary>
    /// Sprite and text start at alpha 0 and fade in together. This loop eases at half speed and
    /// stops at 0.92, so with Time.deltaTime * speed = 0.1 it takes 50 frames (0.95^50 ≈ 0.077).
    /// The alpha, eased by the same factor, is then snapped to 1.
    /// </summary>
    private IEnumerator expandPhase2()
    {
        var process = 0.0f;
        var newDescriptionSpriteColor = detailDescriptionSprite.color;
        newDescriptionSpriteColor.a = 0.0f;
        detailDescriptionSprite.color = newDescriptionSpriteColor;
        detailDescriptionSprite.enabled = true;
        // The text takes the sprite's whole color, RGB included, not just its alpha; both fade
        // methods do the same.
        detailDescriptionText.color = newDescriptionSpriteColor;
        detailDescriptionText.gameObject.SetActive(true);
        while (process < 0.92f)
        {
            
            fadeInDescriptionSprite();
            
            process = Mathf.Lerp(process, 1.0f, Time.deltaTime * speed/2.0f);
            yield return null;
        }

        var finalColor = detailDescriptionSprite.color;
        finalColor.a = 1.0f;
        detailDescriptionSprite.color = finalColor;
        detailDescriptionText.color = finalColor;
        
        // Presses come back only after the detail has fully faded in.
        C4_ShopUI_ItemPageManager.Instance.setCanUserPress(true);
    }

    private void fadeInDescriptionSprite()
    {
        var newColor = detailDescriptionSprite.color;
        newColor.a = Mathf.Lerp(newColor.a, 1.0f, Time.deltaTime * speed / 2.0f);
        detailDescriptionSprite.color = newColor;
        detailDescriptionText.color = newColor;
    }

    private void fadeOutDescriptionSprite()
    {
        var newColor = detailDescriptionSprite.color;
        newColor.a = Mathf.Lerp(newColor.a, 0.0f, Time.deltaTime * speed);
        detailDescriptionSprite.color = newColor;
        detailDescriptionText.color = newColor;
    }

    private void moveBottomWhiteLineToBottom()
    {
        var newPositionY = bottomWhiteLine.transform.localPosition;
        newPositionY.y = Mathf.Lerp(newPositionY.y, -580.0f, Time.deltaTime * speed);
        bottomWhiteLine.transform.localPosition = newPositionY;
    }

    private void moveDetailBackButtonDown()
    {
        var newPositionY = detailBackButton.transform.localPosition;
        newPositionY.y = Mathf.Lerp(newPositionY.y, -500f, Time.deltaTime * speed);
        detailBackButton.transform.localPosition = newPositionY;
    }

    private void moveBuyButtonDown()
    {
        var newPositionY = buyButton.transform.localPosition;
        newPositionY.y = Mathf.Lerp(newPositionY.y, -500f, Time.deltaTime * speed);
        buyButton.transform.localPosition = newPositionY;
    }

    private void finalize_expand()
    {
        var newPosition = bottomWhiteLine.transform.localPosition;
        newPosition.y = -580f;
        bottomWhiteLine.transform.localPosition = newPosition;

        newPosition = buyButton.transform.localPosition;
        newPosition.y = -500f;
        buyButton.transform.localPosition = newPosition;

        newPosition = detailBackButton.transform.localPosition;
        newPosition.y = -500f;
        detailBackButton.transform.localPosition = newPosition;
        
        // The preview text is hidden here after its fade and is reactivated at the start of
        // collapse.
        previewDescriptionText.gameObject.SetActive(false);
    }
    #endregion
}
