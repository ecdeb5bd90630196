/*
 * Holds inspector references to a particle transform and a sprite renderer.
 */
using UnityEngine;
 
public class CGrade : MonoBehaviour {
    public Transform particle;
    public SpriteRenderer sp;
}
