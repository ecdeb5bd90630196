/*
 * Each subclass T gets one static instance, registered when constructed and cleared on destroy
 * only if still registered.
 */
using UnityEngine;

public class CSingleton<T> : MonoBehaviour where T : CSingleton<T>
{
    /// <summary>
    /// Statics are per closed generic type, so each T has its own.
    /// </summary>
    static T g_instance = null;
    static GameObject g_gameObject = null;

    protected CSingleton()
    {
        // The latest constructed object replaces any earlier one.
        g_instance = this as T;
    }

    static public T Instance
    {
        get
        {
            return g_instance;
        }
    }

    static public GameObject InstanceGameObject
    {
        get
        {
            // Cached on first access; needs an instance to exist.
            if (g_gameObject == null)
            {
                g_gameObject = g_instance.gameObject;
            }

            return g_gameObject;
        }
    }


    protected virtual void OnDestroy()
    {
        // A destroyed duplicate leaves the current registration intact.
        if (g_instance == this)
        {
            g_instance = null;
            g_gameObject = null;
        }
    }

}
