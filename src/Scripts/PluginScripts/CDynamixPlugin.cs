/*
 * Static helpers that call an Android Java plugin to put the current activity into full screen,
 * with or without the navigation bar.
 */
using UnityEngine;

public class CDynamixPlugin : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public static void SetFullScreenNoNav()
	{
		if (CSystem.ImmersiveModeAvaliable())
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaClass DynamixLib = new AndroidJavaClass("com.ixritro.dynamixplugin.CDynamixPlugin");
			// Navigation is hidden only when immersive mode is available and the device has no
			// permanent menu key.
			bool isMenuKey = DynamixLib.CallStatic<bool>("hasPermanentMenuKey", jo);
			if (isMenuKey==false) {
				DynamixLib.CallStatic("SetFullScreenNoNav",jo);
			}
		}
		
	}

	public static void SetFullScreenWithNav()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass DynamixLib = new AndroidJavaClass("com.ixritro.dynamixplugin.CDynamixPlugin");
		DynamixLib.CallStatic("SetFullScreenWithNav",jo);
	}
}
