/*
 * Runs the speed slider knob. While the knob is held, the mouse drags it along x within -500 to
 * 500, and each move reports its x to the speed line. The line snaps that x to a speed and calls
 * fadeTo to set the snapped position as the target. After release, the knob glides there over 0.3
 * s.
 */
using UnityEngine;

public class CFP_SpeedBtn : MonoBehaviour {
    public Camera cam;
    Vector3 mousePos;
    bool hold;
    public CFP_SpeedlLine line;
    public Transform Btntransfrom;

    /// <summary>
    /// The timer starts at 0.3 so the knob doesn't glide until fadeTo resets it.
    /// </summary>
    float timer = 0.3f;

	// Use this for initialization
	void Start () {
        transform.localPosition = new Vector3(0, 15f, -10f);
    }

    // Update is called once per frame
    void Update () {
	    // No glide happens while the knob is held. A fadeTo issued during the drag therefore plays
	    // out after release, from the x where the knob was when fadeTo was called.
	    if(!hold && timer < 0.3f)
        {
            timer += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(new Vector3(from, 15f, -10f), new Vector3(to, 15f, -10f),CMath.smLerp(timer/0.3f));
        }
	}

    float from, to;

    void OnMouseDrag()
    {
        Vector3 currentMouse = cam.ScreenToWorldPoint(Input.mousePosition);
        // The knob moves by the change in the mouse's world position since the last event, clamped
        // to -500 to 500.
        transform.localPosition = new Vector3(Mathf.Clamp(transform.localPosition.x + currentMouse.x - mousePos.x, -500, 500), 15f, -10f);
        mousePos = currentMouse;
        line.btnLoc(transform.localPosition.x);
    }

    void OnMouseDown()
    {
        hold = true;
        mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
        Btntransfrom.localScale = new Vector3(1.3f,1.3f,1f);
    }

    void OnMouseUp()
    {
        hold = false;
        Btntransfrom.localScale = Vector3.one;
    }

    public void fadeTo(float x)
    {
        timer = 0f;
        from = transform.localPosition.x;
        to = x;
    }
}
