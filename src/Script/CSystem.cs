/*
 * Static device and screen helpers: the Android API level is read once through JNI and cached,
 * immersive mode is judged from that level, and a coroutine captures the finished frame as PNG
 * bytes for a callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CSystem : MonoBehaviour
{
	/// <summary>
	/// -1 means not yet read; 0 marks a failed read, so the JNI lookup is not retried.
	/// </summary>
	private static int _AndroidAPILevel = -1;	
	
	void Start ()
	{
		
	}
	
	void Update ()
	{

	}

	public static int GetAndroidAPILevel() {
		if (_AndroidAPILevel == -1) {
			try {
				//Get API Level through jni call:
				AndroidJavaClass version = new AndroidJavaClass("android.os.Build$VERSION");
				if (version == null){
					_AndroidAPILevel = 0;
				}else {
					_AndroidAPILevel = version.GetStatic<int>("SDK_INT");
				}
			}
			catch (Exception) {
				//Couldn't read API Level
				_AndroidAPILevel = 0;
			}
		}
		return _AndroidAPILevel;
	}

	public static bool ImmersiveModeAvaliable()
	{
		return (GetAndroidAPILevel() >= 19);		
	}

	public static IEnumerator GetScreenCapture(Action<byte[]> act)
	{
		if(act == null)	yield break;

		// Pixels are read only after the frame has finished rendering, so the whole image is in
		// the buffer.
		yield return new WaitForEndOfFrame();
		
		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
 
		tex.Apply();
		byte[] screenshot = tex.EncodeToPNG();
		Destroy(tex);

		act(screenshot);
	}
}
