/*
 * Passes mouse down, drag and up on a cover icon to the song scroller, and treats a button press
 * as a tap only when the icon barely moved.
 */
using UnityEngine;

public class CFP_Cover_IconBtn : MonoBehaviour {

    public CFP_SongMove_Float songMove;
	public CUI_Button btn;
    public CUI_Button.OnPressed onPressed;

	Vector3 loc;

    void Awake()
    {
        btn.onPressedEvent += delegate
        {
            // The position is compared with the one saved in OnMouseDown; 50 units or more of
            // travel counts as a drag, so onPressed is skipped.
            if (Vector3.Distance(loc, transform.position) < 50)
            {
                if (onPressed != null)
                    onPressed();
            }
        };
    }

    void OnMouseDown()
    {
        loc = transform.position;
        songMove.OnMouseDown();
    }

    void OnMouseUp()
    {
        songMove.OnMouseUp();
    }

    void OnMouseDrag()
    {
        songMove.OnMouseDrag();
    }
}
