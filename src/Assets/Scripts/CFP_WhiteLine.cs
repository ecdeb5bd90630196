/*
 * Tints the assigned sprite renderer with a given color.
 */
using UnityEngine;

public class CFP_WhiteLine : MonoBehaviour
{
	public SpriteRenderer sp;

	public void SetColor(Color color)
	{
		this.sp.color = color;
	}
}
