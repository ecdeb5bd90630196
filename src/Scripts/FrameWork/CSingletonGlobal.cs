/*
 * Per-type singleton base: Instance returns the object that registered itself in Awake, or
 * searches the scene while it is still null.
 */
using UnityEngine;

public class CSingletonGlobal<T> : MonoBehaviour where T : CSingletonGlobal<T>
{
    static T g_instance = null;

    static public T Instance
    {
        get
        {
            if (g_instance == null)
            {
                g_instance = FindObjectOfType<T>();
            }

            return g_instance;
        }
    }

    protected virtual void Awake()
    {
        if (g_instance == null)
        {
            g_instance = this as T;
        }
    }
}
