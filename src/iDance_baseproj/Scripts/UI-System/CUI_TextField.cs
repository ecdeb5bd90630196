/*
 * Displays a stored string and, on click, edits it through the on-screen touch keyboard.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CUI_TextField : MonoBehaviour
{
    public string text;
    public Text textDisplay;

    void Start()
    {
        textDisplay.text = text;
    }

    IEnumerator OnMouseDown()
    {
		TouchScreenKeyboard keyBoard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.ASCIICapable, false, false, false, false, "Enter Your Code");
		// OnMouseDown runs as a coroutine, yielding each frame until the keyboard reports done.
		while (!keyBoard.done) {
			yield return 0;
		}
		textDisplay.text = keyBoard.text;
        text = keyBoard.text;
    }

}
