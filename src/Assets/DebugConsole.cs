/*
 * Log calls return without doing anything, and any instance in a scene removes its own component
 * in Awake.
 */
using UnityEngine;
using System;



public class DebugConsole : MonoBehaviour {

    public static void Log(string t) {
    }

    public static void Log(System.Object t) {
    }

    void Awake() {
        Destroy(this);
    }

}
