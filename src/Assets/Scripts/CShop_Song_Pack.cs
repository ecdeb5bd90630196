/*
 * Declares a MonoBehaviour component with no fields or behaviour of its own.
 */
using UnityEngine;

public class CShop_Song_Pack : MonoBehaviour {
}
