/*
 * Renders one difficulty marker from its state field, reapplying sprite visibility, alpha and text
 * every Update; ExecuteInEditMode lets Update also run in the editor, so a state set in the
 * Inspector shows there. Current adds the white background, Locked shows the lock and halves arrow
 * and text alpha, and NotExist hides the text.
 */
using UnityEngine;

[ExecuteInEditMode ()]
public class C4_ShopUI_MusicLevelPrefabControl : MonoBehaviour {

	public State state;

	public SpriteRenderer BGWhite;
	public SpriteRenderer arrow;
	public SpriteRenderer lockIcon;
	public TextMesh levelText;

	public enum State
	{ 
		NotExist,
		Passed,
		Current,
		Locked
	}
		
	// Update is called once per frame
	void Update () {
		switch(state)
		{
		case State.NotExist:
		{
			BGWhite.enabled = false;
			arrow.color = new Color (1, 1, 1, 1F);
			lockIcon.enabled = false;
			// NotExist sets no text colour because the text object is deactivated.
			levelText.gameObject.SetActive (false);
			break;
		}
		case State.Passed:
		{
			BGWhite.enabled = false;
			arrow.color = new Color (1, 1, 1, 1F);
			lockIcon.enabled = false;
			levelText.color = new Color (1, 1, 1, 1F);
			levelText.gameObject.SetActive (true);
			break;
		}
		case State.Current:
		{
			BGWhite.enabled = true;
			arrow.color = new Color (1, 1, 1, 1F);
			lockIcon.enabled = false;
			levelText.color = new Color (1, 1, 1, 1F);
			levelText.gameObject.SetActive (true);
			break;
		}
		case State.Locked:
		{
			BGWhite.enabled = false;
			arrow.color = new Color (1, 1, 1, 0.5F);
			lockIcon.enabled = true;
			levelText.color = new Color (1, 1, 1, 0.5F);
			levelText.gameObject.SetActive (true);
			break;
		}
		default:
		{
			break;
		}
		}
	}
}
