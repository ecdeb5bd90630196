/*
 * Abstract component whose subclasses supply a readable and settable color.
 */
using UnityEngine;

public abstract class CGeo2D : MonoBehaviour
{
    public abstract Color m_color { get; set; }
}
