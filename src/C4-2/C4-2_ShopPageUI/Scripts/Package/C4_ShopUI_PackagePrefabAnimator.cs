/*
 * Animates a package card between a compact layout and an expanded detail layout, in two coroutine
 * phases each way. Each phase moves and fades parts by a fraction of the remaining gap every
 * frame. Expand stores the shared speed and runs expand, then expandPhase2, which ends by
 * re-enabling presses on the package page manager. A back button press blocks presses and runs
 * collapse, then collapsePhase2, and onCollapse is raised between them. Three of the four phases
 * end by snapping what they moved to exact targets, so the hard-coded numbers in the move and
 * finalize methods must stay in step.
 */
using System.Collections;
using UnityEngine;

public class C4_ShopUI_PackagePrefabAnimator : MonoBehaviour
{
    public GameObject leftTriangle;
    public GameObject namePriceHolder;
    public GameObject bottomWhiteLine;
    public GameObject buyButton;
    public GameObject detailButton;
    public GameObject detailBackButton;
    public GameObject[] songIcons;

    public SpriteRenderer[] threeVerticleLight;
    public SpriteRenderer[] fourSongNameSprite;

    /// <summary>
    /// Per-second Lerp rate shared by every phase. Only Expand sets it, so a collapse runs at the
    /// speed of the last expand; at 0, process never grows and no loop ever ends.
    /// </summary>
    private float speed;

    /// <summary>
    /// Raised after the first collapse phase with the package data from the sibling
    /// buttons-reference component. Invoke throws NullReferenceException if nothing is subscribed.
    /// </summary>
    public event C4_ShopUI_PackagePrefabButtonsReference.OnPackageButtonPressEvent onCollapse;

    /// <summary>
    /// Unity runs this Start as a coroutine. The back button is looked up while it is still active,
    /// because GetComponentInChildren without includeInactive skips inactive objects. It is hidden
    /// only at the end of the first frame.
    /// </summary>
    private IEnumerator Start()
    {
        detailBackButton.GetComponentInChildren<CUI_Button>().onPressedEvent += actionToDetailBackButtonPress;
        yield return new WaitForEndOfFrame();
        detailBackButton.SetActive(false);
    }

    /// <summary>
    /// Blocks presses through the package page manager's Instance and then starts collapse;
    /// collapsePhase2 is started later by collapse itself.
    /// </summary>
    private void actionToDetailBackButtonPress()
    {
        //disablePressing / detailButton
        C4_ShopUI_PackagePageManager.Instance.setCanUserPress(false);
        StartCoroutine(collapse());
    }

    /// <summary>
    /// Speed is stored for every later phase. The detail button is swapped for the back button,
    /// whose first child is also shown (collapsePhase2 hides it again), and then the first expand
    /// phase starts.
    /// </summary>
    public void Expand(float speed)
    {
        this.speed = speed;
        detailButton.SetActive(false);
        detailBackButton.SetActive(true);
        detailBackButton.transform.GetChild(0).gameObject.SetActive(true);
        StartCoroutine(expand());
    }

    #region collapse

    /// <summary>
    /// First collapse phase: icons draw in to their compact x slots while the lights and song names
    /// fade. Process is eased the same way as the positions, so with Time.deltaTime * speed = 0.1
    /// it passes 0.99 after 44 frames (1 - 0.9^44 ≈ 0.9903), and by then each position has also
    /// closed about 99% of its gap. If the factor is 1 or more, Lerp clamps and the loop ends after
    /// one frame.
    /// </summary>
    private IEnumerator collapse()
    {
        float process = 0.0f;
        while (process < 0.99f)
        {
            collapseSongIconHorizontal();

            fadeOutOther();

            process = Mathf.Lerp(process, 1.0f, Time.deltaTime * speed);
            yield return null;
        }

        // Snaps the icons that the loop left about 1% short, and sets the alphas to exactly 0.
        finalize_collapsePhaseOne();

        // The first step of phase two runs synchronously here, so onCollapse handlers are called
        // with the parts still close to their expanded vertical positions.
        StartCoroutine(collapsePhase2());

        onCollapse.Invoke(GetComponent<C4_ShopUI_PackagePrefabButtonsReference>().dataHolder
            .packageDataScriptableObject);
    }

    /// <summary>
    /// Renderers are forced on each frame so the fade shows. Alpha eases at a quarter of the speed:
    /// with a per-frame factor of 0.1 it closes 2.5% of the gap per frame, so after 44 frames an
    /// alpha of 1 is still about 0.33 (0.975^44) before finalize_collapsePhaseOne zeroes it.
    /// </summary>
    private void fadeOutOther()
    {
        for (var i = 0; i < threeVerticleLight.Length; i++)
        {
            threeVerticleLight[i].enabled = true;
            var newColor = threeVerticleLight[i].color;
            newColor.a = Mathf.Lerp(newColor.a, 0.0f, Time.deltaTime * speed / 4f);
            threeVerticleLight[i].color = newColor;
        }

        for (var i = 0; i < fourSongNameSprite.Length; i++)
        {
            fourSongNameSprite[i].enabled = true;
            var newColor = fourSongNameSprite[i].color;
            newColor.a = Mathf.Lerp(newColor.a, 0.0f, Time.deltaTime * speed / 4f);
            fourSongNameSprite[i].color = newColor;
        }
    }

    /// <summary>
    /// Second collapse phase: restores the detail button, re-enabling its CUI_Button, and hides the
    /// back button and its child before the loop. It then eases six groups back to their compact
    /// positions and snaps them.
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
            moveLeftTriangleToOriginal();

            moveBottonWhiteLineToOriginal();

            moveNamePriceToOriginal();

            moveSongIconToOriginal();

            moveBuyButtonToOriginal();

            moveDetailAndBackButtonToOriginal();

            process = Mathf.Lerp(process, 1.0f, Time.deltaTime * speed);
            yield return null;
        }

        finalize_collapsePhaseTwo();
    }

    /// <summary>
    /// The detail button copies the back button's whole position, x and z included, so the two stay
    /// stacked and the detail button's own earlier position is discarded.
    /// </summary>
    private void moveDetailAndBackButtonToOriginal()
    {
        var newPosition = detailBackButton.transform.localPosition;
        newPosition.y = Mathf.Lerp(newPosition.y, -72f, Time.deltaTime * speed);
        detailBackButton.transform.localPosition = newPosition;
        detailButton.transform.localPosition = newPosition;
    }

    private void moveBuyButtonToOriginal()
    {
        var newPosition = buyButton.transform.localPosition;
        newPosition.y = Mathf.Lerp(newPosition.y, -72f, Time.deltaTime * speed);
        buyButton.transform.localPosition = newPosition;
    }

    private void moveSongIconToOriginal()
    {
        foreach (var eachSongIcon in songIcons)
        {
            var newPostion = eachSongIcon.transform.localPosition;
            newPostion.y = Mathf.Lerp(newPostion.y, 0f, Time.deltaTime * speed);
            eachSongIcon.transform.localPosition = newPostion;
        }
    }

    private void moveNamePriceToOriginal()
    {
        var newPosition = namePriceHolder.transform.localPosition;
        newPosition.x = Mathf.Lerp(newPosition.x, 444f, Time.deltaTime * speed);
        namePriceHolder.transform.localPosition = newPosition;
    }

    private void moveBottonWhiteLineToOriginal()
    {
        var newPosition = bottomWhiteLine.transform.localPosition;
        newPosition.y = Mathf.Lerp(newPosition.y, -138f, Time.deltaTime * speed);
        bottomWhiteLine.transform.localPosition = newPosition;
    }

    private void moveLeftTriangleToOriginal()
    {
        var newPosition = leftTriangle.transform.localPosition;
        newPosition.x = Mathf.Lerp(newPosition.x, 37.0f, Time.deltaTime * speed);
        leftTriangle.transform.localPosition = newPosition;
    }

    /// <summary>
    /// Compact icon slots are 220 apart, starting from x = 149, so icons 0, 1 and 2 land at 149,
    /// 369 and 589. The renderers are disabled as well as made transparent.
    /// </summary>
    private void finalize_collapsePhaseOne()
    {
        for (var i = 0; i < songIcons.Length; i++)
        {
            var newPosition = songIcons[i].transform.localPosition;
            newPosition.x = 0f + 149 + i * 220;
            songIcons[i].transform.localPosition = newPosition;
        }

        for (var i = 0; i < threeVerticleLight.Length; i++)
        {
            threeVerticleLight[i].enabled = false;
            var newColor = threeVerticleLight[i].color;
            newColor.a = 0.0f;
            threeVerticleLight[i].color = newColor;
        }

        for (var i = 0; i < fourSongNameSprite.Length; i++)
        {
            fourSongNameSprite[i].enabled = false;
            var newColor = fourSongNameSprite[i].color;
            newColor.a = 0.0f;
            fourSongNameSprite[i].color = newColor;
        }
    }

    /// <summary>
    /// Exact compact layout. These values must match the targets the ToOriginal move methods ease
    /// toward (37, -138, 444, 0 and -72).
    /// </summary>
    private void finalize_collapsePhaseTwo()
    {
        var newPosition = leftTriangle.transform.localPosition;
        newPosition.x = 37f;
        leftTriangle.transform.localPosition = newPosition;
        newPosition = bottomWhiteLine.transform.localPosition;
        newPosition.y = -138f;
        bottomWhiteLine.transform.localPosition = newPosition;
        newPosition = namePriceHolder.transform.localPosition;
        newPosition.x = 444f;
        namePriceHolder.transform.localPosition = newPosition;

        foreach (var eachSongIcon in songIcons)
        {
            newPosition = eachSongIcon.transform.localPosition;
            newPosition.y = 0f;
            eachSongIcon.transform.localPosition = newPosition;
        }

        newPosition = buyButton.transform.localPosition;
        newPosition.y = -72f;
        buyButton.transform.localPosition = newPosition;

        newPosition = detailBackButton.transform.localPosition;
        newPosition.y = -72f;
        detailBackButton.transform.localPosition = newPosition;
        detailButton.transform.localPosition = newPosition;
    }

    /// <summary>
    /// Eases each icon's x toward the same slot that finalize_collapsePhaseOne snaps to, 149 + i *
    /// 220.
    /// </summary>
    private void collapseSongIconHorizontal()
    {
        for (var i = 0; i < songIcons.Length; i++)
        {
            var newPosition = songIcons[i].transform.localPosition;
            newPosition.x = Mathf.Lerp(newPosition.x, 0f + 149 + i * 220, Time.deltaTime * speed);
            songIcons[i].transform.localPosition = newPosition;
        }
    }
    #endregion

    //-------------------------------------- Expand -------------------

    #region expand

    private IEnumerator expand()
    {
        // First expand phase: eases the triangle, line, name/price group, icons, and the buy and
        // back buttons out to the expanded layout, then snaps them and starts phase two. The
        // detail button was deactivated in Expand and is not moved here.
        var process = 0.0f;
        while (process < 0.99f)
        {
            moveLeftTriangleToLeft();

            moveBottomWhiteLineToBottom();

            moveNamePriceToCenterX();

            moveSongIconToCenterY();

            moveBuyButtonDown();

            moveDetailBackButtonDown();

            process = Mathf.Lerp(process, 1.0f, Time.deltaTime * speed);
            yield return null;
        }

        finalize_expand();

        StartCoroutine(expandPhase2());
    }

    /// <summary>
    /// Expanded targets, equal to the ones the move methods ease toward. The detail button stays at
    /// its compact position until collapse copies the back button's position onto it.
    /// </summary>
    private void finalize_expand()
    {
        var newPosition = leftTriangle.transform.localPosition;
        newPosition.x = -885f;
        leftTriangle.transform.localPosition = newPosition;
        newPosition = bottomWhiteLine.transform.localPosition;
        newPosition.y = -580f;
        bottomWhiteLine.transform.localPosition = newPosition;

        newPosition = namePriceHolder.transform.localPosition;
        newPosition.x = 0f;
        namePriceHolder.transform.localPosition = newPosition;
        foreach (var eachSongIcon in songIcons)
        {
            newPosition = eachSongIcon.transform.localPosition;
            newPosition.y = -140f;
            eachSongIcon.transform.localPosition = newPosition;
        }

        newPosition = buyButton.transform.localPosition;
        newPosition.y = -500f;
        buyButton.transform.localPosition = newPosition;

        newPosition = detailBackButton.transform.localPosition;
        newPosition.y = -500f;
        detailBackButton.transform.localPosition = newPosition;
    }

    private void disableDetailButton()
    {
        detailButton.SetActive(false);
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

    /// <summary>
    /// Second expand phase. It first enables song names that have a sprite set, then spreads the
    /// icons and fades the lights and names in, and finally lets the user press again. The fades
    /// are not snapped: from alpha 0 with a per-frame factor of 0.1 they stop near 0.67 (1 -
    /// 0.975^44).
    /// </summary>
    private IEnumerator expandPhase2()
    {
        var process = 0.0f;

        for (var i = 0; i < fourSongNameSprite.Length; i++)
        {
            if (fourSongNameSprite[i].sprite != null)
                fourSongNameSprite[i].enabled = true;
        }

        while (process < 0.99f)
        {
            expandSongIconHorizontal();

            fadeInOther();

            activeAndShowSongName();

            process = Mathf.Lerp(process, 1.0f, Time.deltaTime * speed);
            yield return null;
        }

        // The only call in this class that re-enables presses; it marks the end of the expand
        // sequence.
        C4_ShopUI_PackagePageManager.Instance.setCanUserPress(true);
    }

    private void activeAndShowSongName()
    {
        for (var i = 0; i < fourSongNameSprite.Length; i++)
        {
            fourSongNameSprite[i].enabled = true;
            var newColor = fourSongNameSprite[i].color;
            newColor.a = Mathf.Lerp(newColor.a, 1.0f, Time.deltaTime * speed / 4f);
            fourSongNameSprite[i].color = newColor;
        }
    }

    private void fadeInOther()
    {
        for (var i = 0; i < threeVerticleLight.Length; i++)
        {
            threeVerticleLight[i].enabled = true;
            var newColor = threeVerticleLight[i].color;
            newColor.a = Mathf.Lerp(newColor.a, 1.0f, Time.deltaTime * speed / 4f);
            threeVerticleLight[i].color = newColor;
        }
    }

    /// <summary>
    /// Expanded icon slots start at x = 240 and are 466.5 apart, so icons 0 to 3 head for 240,
    /// 706.5, 1173 and 1639.5.
    /// </summary>
    private void expandSongIconHorizontal()
    {
        for (var i = 0; i < songIcons.Length; i++)
        {
            var newPosition = songIcons[i].transform.localPosition;
            newPosition.x = Mathf.Lerp(newPosition.x, 240.0f + i * 466.5f, Time.deltaTime * speed);
            songIcons[i].transform.localPosition = newPosition;
        }
    }

    private void moveSongIconToCenterY()
    {
        foreach (var eachSongIcon in songIcons)
        {
            var newPosition = eachSongIcon.transform.localPosition;
            newPosition.y = Mathf.Lerp(newPosition.y, -140, Time.deltaTime * speed);
            eachSongIcon.transform.localPosition = newPosition;
        }
    }

    private void moveNamePriceToCenterX()
    {
        var newPosition = namePriceHolder.transform.localPosition;
        newPosition.x = Mathf.Lerp(newPosition.x, 0.0f, Time.deltaTime * speed);
        namePriceHolder.transform.localPosition = newPosition;
    }

    private void moveBottomWhiteLineToBottom()
    {
        var newPositionY = bottomWhiteLine.transform.localPosition;
        newPositionY.y = Mathf.Lerp(newPositionY.y, -580.0f, Time.deltaTime * speed);
        bottomWhiteLine.transform.localPosition = newPositionY;
    }

    private void moveLeftTriangleToLeft()
    {
        var newPositionX = leftTriangle.transform.localPosition;
        newPositionX.x = Mathf.Lerp(newPositionX.x, -885.0f, Time.deltaTime * speed);
        leftTriangle.transform.localPosition = newPositionX;
    }
    #endregion
}
