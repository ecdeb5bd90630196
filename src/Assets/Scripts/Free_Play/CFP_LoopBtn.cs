/*
 * A toggle-style button whose sprite pair is chosen by an index. It reports a click, with the
 * current index, to the onPressed delegate only if the pointer went down on it and was not
 * released or moved off before the click event.
 */
using UnityEngine;

public class CFP_LoopBtn : MonoBehaviour
{
    public Collider2D coll;

    public SpriteRenderer rend;

    public Sprite[] sprites;

    public SpriteRenderer rendBaseBtn;

    public Sprite[] baseSprite;

    public OnLoopBtnPressed onPressed;

    public delegate void OnLoopBtnPressed(CFP_LoopBtn btn, int current);

    private int currentIndex;

    /// <summary>
    /// Write-only tint applied to both the icon and the base renderer.
    /// </summary>
    public Color color
    {
        set
        {
            rend.color = value;
            rendBaseBtn.color = value;
        }
    }

    private bool exited;

    void Awake()
    {
        // Shows the first sprite pair unless an earlier setBtnSprite call already picked another
        // index.
        if(currentIndex == 0)
            setBtnSprite(0);
        exited = true;
    }

    public void setEnable(bool enable)
    {
        coll.enabled = enable;
        // Turns off both the collider and the component, so a disabled button receives no clicks.
        enabled = enable;
    }

    public void setBtnSprite(int index)
    {
        rend.sprite = sprites[index];
        rendBaseBtn.sprite = baseSprite[index];
        currentIndex = index;
    }

    void OnMouseDown()
    {
        exited = false;
    }

    void OnMouseUp()
    {
        exited = true;
    }

    void OnMouseExit()
    {
        exited = true;
    }

    void OnMouseUpAsButton()
    {
        if (!exited && onPressed != null)
            onPressed(this, currentIndex);
    }
}
