/*
 * Draws a progress bar 1920 units wide: the head sits at the fraction, and the body stops 20 units
 * short of it.
 */
using UnityEngine;

public class CMP_TimeLine : MonoBehaviour {
	public Transform m_Body, m_Head;

	public void setTime(float fraction) {
		m_Head.localPosition = new Vector3(fraction * 1920, 0, -10);
		
		if (fraction * 1920 - 20 > 0) {
			m_Body.localScale = new Vector3(fraction * 1920 - 20, 1, 1);
		} else {
			m_Body.localScale = Vector3.zero;
		}
	}
}
