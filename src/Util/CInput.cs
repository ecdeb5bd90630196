/*
 * Thin static wrapper that returns Unity's current touch array.
 */
using UnityEngine;

public class CInput {
	public static Touch[] getTouches() {
		return Input.touches;
	}
}
