/*
 * Clicking this collider flips the linked song bar's page.
 */
using UnityEngine;

public class CFP_PageChanger : MonoBehaviour
{
	public CFP_SongBar bar;

	private void OnMouseDown()
	{
		this.bar.chPage();
	}
}
