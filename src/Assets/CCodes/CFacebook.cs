/*
 * Posts a feed share through the Facebook Unity SDK and reports the outcome to a caller's
 * callback. ShareLink and PostScore build a parameter dictionary for Feed. Feed takes a static
 * lock, stores the callback and parameters in static fields, and initializes the SDK and logs in
 * with the email read permission when needed. It then opens the share from sessionOpenedEvent.
 * Each outcome handler calls the stored callback once, clears it and releases the lock, so only
 * one share runs at a time.
 */
using UnityEngine;
using System.Collections.Generic;

public class CFacebook {

	public delegate void OnResult(bool result);
	private static Facebook.Unity.InitDelegate initCallback ;

	private static Facebook.Unity.FacebookDelegate<Facebook.Unity.ILoginResult> loginCallback ;
	private static Facebook.Unity.FacebookDelegate<Facebook.Unity.IShareResult> shareCallback ;
	private static Facebook.Unity.FacebookDelegate<Facebook.Unity.ILoginResult> loginFailedCallback ;
	/// <summary>
	/// Set while a share runs; a Feed call made meanwhile fails at once.
	/// </summary>
	private static bool FeedLock = false;
	private static OnResult onResult = null;
	private static  Dictionary<string, object> param = new Dictionary<string, object>();

	/// <summary>
	/// Shows a waiting box without buttons. On the Feed result it dismisses that box, shows a
	/// success or failure box and forwards the result to res.
	/// </summary>
	public static void ShareLink(OnResult res){
		CUI_MessageBox mb = CUILayer.MessageBoxNoBtn(CMultiLangMgr.getString("_wait_fb_posting"));	
		Dictionary<string, object> param = new Dictionary<string, object>() 
		{
			{ "contentURL", "http://dl.rhythm.example" },
			{ "title", "Dynamix" },
			{ "imageURL", "https://assets.rhythm.example/DNX_WebAsset/safe_image.png" },
			{ "description", CMultiLangMgr.getString("_mess_share_message")}
		};
		Feed(delegate(bool result){mb.Dismiss();
			if(result)
			{
				CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_shareFB_succeed"));
				res(true);			}
			else
			{
				CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_shareFB_failed"));
				res(false);			}
		},param);
	}

	public static void PostScore(string songName,string level,int score,EGameGrade rank,OnResult res){

		// X, Y and O grades are spelled out for display, so rank X gives the title "CHI!!!" while
		// rank B keeps "B!!!".
		string r = rank.ToString ();
		if (rank == EGameGrade.X)
		{
			r = "CHI";
		}
		if (rank == EGameGrade.Y)
		{
			r = "PSI";
		}
		if (rank == EGameGrade.O)
		{
			r = "OMEGA";
		}
		Dictionary<EGameGrade,string> ranktoimage =new Dictionary<EGameGrade,string> ();
		ranktoimage [EGameGrade.A] = "https://assets.rhythm.example/DNX_WebAsset/A.jpg";
		ranktoimage [EGameGrade.B] = "https://assets.rhythm.example/DNX_WebAsset/B.jpg";
		ranktoimage [EGameGrade.C] = "https://assets.rhythm.example/DNX_WebAsset/C.jpg";
		ranktoimage [EGameGrade.D] = "https://assets.rhythm.example/DNX_WebAsset/D.jpg";
		ranktoimage [EGameGrade.E] = "https://assets.rhythm.example/DNX_WebAsset/E.jpg";
		ranktoimage [EGameGrade.F] = "https://assets.rhythm.example/DNX_WebAsset/F.jpg";
		ranktoimage [EGameGrade.S] = "https://assets.rhythm.example/DNX_WebAsset/S.jpg";
		ranktoimage [EGameGrade.X] = "https://assets.rhythm.example/DNX_WebAsset/X.jpg";
		ranktoimage [EGameGrade.Y] = "https://assets.rhythm.example/DNX_WebAsset/Y.jpg";
		ranktoimage [EGameGrade.O] = "https://assets.rhythm.example/DNX_WebAsset/O.jpg";
		// The localized format string receives songName, level, the grade text and score as
		// arguments 0 to 3.
		Dictionary<string, object> param = new Dictionary<string, object>() 
		{
			{ "contentURL", "http://dl.rhythm.example" },
			{ "title", r + "!!!" },
			{ "imageURL", ranktoimage[rank] },
			{ "description", string.Format(CMultiLangMgr.getString("_article_screenShot_share_pure"),songName,level,r,score)}
		};
		Feed(delegate(bool result){if(res != null)res(result);},param);


	}

	public static void Feed(OnResult res,Dictionary<string,object> parameters){

		// Returns before storing anything, so the share already running keeps its own callback and
		// parameters.
		if (FeedLock) {
			res (false);
			return;
		}
		FeedLock = true;
		onResult = res;
		param = parameters;

		Init();
		// Both branches activate the app, then share if a session exists or log in first. This
		// branch waits for FB.Init and fails with "ini error" if the SDK is still not initialized.
		if (!Facebook.Unity.FB.IsInitialized) {
			Facebook.Unity.FB.Init (delegate() {
				// Signal an app activation App Event
				if (!Facebook.Unity.FB.IsInitialized) {
					loginFailedEvent("ini error");
				} else {
					Facebook.Unity.FB.ActivateApp ();
					if (Facebook.Unity.FB.IsLoggedIn) {
						sessionOpenedEvent ();	
					} else {
						Facebook.Unity.FB.LogInWithReadPermissions (new List<string> () { "email" }, delegate(Facebook.Unity.ILoginResult es) {
							if (Facebook.Unity.FB.IsLoggedIn) {
								sessionOpenedEvent ();
							} else if (es != null) {
								loginFailedEvent (es.Error);
							} else {
								loginFailedEvent ("none");	
							}
						});

					}
				}
			});
		} else {
			Facebook.Unity.FB.ActivateApp ();
			if (Facebook.Unity.FB.IsLoggedIn) {
				sessionOpenedEvent ();	
			} else {
				Facebook.Unity.FB.LogInWithReadPermissions (new List<string> () { "email" }, delegate(Facebook.Unity.ILoginResult es) {
					if (Facebook.Unity.FB.IsLoggedIn) {
						sessionOpenedEvent ();
					} else if (es != null) {
						loginFailedEvent (es.Error);
					} else {
						loginFailedEvent ("none");	
					}
				});

			}
		}

	
	}
	private static void Init(){
	}

	private static void Release(){
	}
	private static void sessionOpenedEvent()
	{
		// The dictionary from Feed must hold contentURL, title, description and imageURL, with
		// both URLs parsing as absolute URIs, or this throws.
		Dictionary<string, object> parameters = param;
		Facebook.Unity.FB.FeedShare(
			string.Empty,
			new System.Uri(parameters["contentURL"].ToString()),
			"Dynamix",
			parameters["title"].ToString(),
			parameters["description"].ToString(),
			new System.Uri(parameters["imageURL"].ToString()),
			string.Empty,
			delegate (Facebook.Unity.IShareResult res) {
				// A null result, a cancel, an error text or an empty raw result all count as
				// failure.
				if (res == null || res.Cancelled || !string.IsNullOrEmpty(res.Error) || string.IsNullOrEmpty(res.RawResult))
				{
					shareDialogFailedEvent(res != null ? res.Error : null);
				}
				else
				{
					shareDialogSucceededEvent ("jj");
				}
			}	
		);
	}

	/// <summary>
	/// Ends the attempt like the share handlers: one false result to the stored callback, then the
	/// lock is released.
	/// </summary>
	private static void loginFailedEvent(string error)
	{
		if (error != null) {
			Debug.Log ("login Fail:"+error.ToString());
		} else {
			Debug.Log ("login Fail: null");
		}
		if (onResult != null) {
			onResult (false);
			onResult = null;
		}
		FeedLock = false;
		Release ();
	}

	private static void graphRequestCompletedEvent(object obj)
	{
		Debug.Log("graphRequestCompletedEvent");
	}

	private static void facebookCustomRequestFailed(string error)
	{
		Debug.Log("facebookCustomRequestFailed failed: " + error);
	}

	private static void facebookComposerCompletedEvent(bool didSucceed)
	{
		Debug.Log("facebookComposerCompletedEvent did succeed: " + didSucceed);
	}

	private static void shareDialogFailedEvent(string error)
	{
		Debug.Log("shareDialogFailedEvent: " + error);
		if (onResult != null) {
			onResult (false);
			onResult = null;
		}
		FeedLock = false;
		Release ();
	}

	private static void shareDialogSucceededEvent(string postId)
	{
		if (onResult != null) {
			// A null or empty post id is reported as failure.
			if (!string.IsNullOrEmpty (postId)) {
				onResult (true);
				onResult=null;
			} else {
				onResult (false);
				onResult=null;
			}
		} 
		FeedLock = false;
		Release ();
	}

}
