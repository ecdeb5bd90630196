using UnityEngine;

/// <summary>
/// Holds only a sprite reference. Start and Update do nothing.
/// </summary>
public class CNE_PianoPress : MonoBehaviour {
	public SpriteRenderer sp;

	// Use this for initialization
	void Start() {
	}
	
	// Update is called once per frame
	void Update() {
	}
}
