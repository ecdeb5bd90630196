/*
 * Posts text, optionally with an image file, to Twitter through an event-driven plugin flow. Tweet
 * stores the request in static fields, subscribes handlers and starts initialization.
 * Initialization opens the login dialog, and a successful login posts the stored status. The
 * finish or failure events report to the stored callback, clear the lock and unsubscribe. A score
 * path can also shrink a saved screenshot to 500 pixels wide before posting it.
 */
using UnityEngine;
using System.Collections;
using Prime31;
using System;
using System.IO;

public class CTwitter : MonoBehaviour
{
	static string tweetContent = string.Empty;
	private static OnResult onResult = null;
	/// <summary>
	/// Set by Tweet and cleared by the login-failure, request-failure and request-finish handlers;
	/// while it is set, further Tweet calls fail immediately.
	/// </summary>
	private static bool tweetLock = false;
	private static string tweetMediaPath = null;

	// Share a link to the game. No screenshot.
	public static void ShareLink(OnResult res)
	{
		// The wait box stays up until the tweet callback dismisses it, and then a success or
		// failure box replaces it.
		CUI_MessageBox mb = CUILayer.MessageBoxNoBtn(CMultiLangMgr.getString("_wait_fb_posting"));
		Tweet((bool result) => {
			mb.Dismiss();
			if(result)
			{
				CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_shareFB_succeed"));
			}
			else
			{
				CUILayer.MessageBoxOK(CMultiLangMgr.getString("_mess_shareFB_failed"));
			}
			if(res != null)	res(result);
		}, CMultiLangMgr.getString("_mess_share_message") + " http://dl.game.example", null);
	}

	// Post result without a screenshot
	public static void PostScore(string songName, string level, int score, EGameGrade rank, OnResult res)
	{
		string rankStr = rank.ToString();
		// Three grades get fixed display names; any other grade uses its enum name.
		if(rank == EGameGrade.X)
			rankStr = "CHI";
		else if(rank == EGameGrade.Y)
			rankStr = "PSI";
		else if(rank == EGameGrade.O)
			rankStr = "OMEGA";
		
		Tweet((bool result) => {
			if(result && res != null)	res(result);
		}, String.Format(CMultiLangMgr.getString("_article_screenShot_share_pure"), songName, level, rankStr, score), null);
	}

	private static IEnumerator postScoreCorotine(string text, OnResult res)
	{
		Texture2D t = new Texture2D(2, 2, TextureFormat.ARGB32, false);
		string path = Path.Combine(Application.persistentDataPath, "screencap.png");
		string pathSm = Path.Combine(Application.persistentDataPath, "screencap2.png");

		while(!File.Exists(path))	yield return 0;
		byte[] txData = File.ReadAllBytes(path);
		t.LoadImage(txData);
		
		// The height keeps the aspect ratio: a 1000x800 capture becomes 500x400.
		TextureScaler.scale(t, 500, 500 * t.height / t.width);
		txData = t.EncodeToPNG();
		Destroy(t);

		// The old small copy is deleted, and its removal is awaited before the new bytes are
		// written, so the file posted later is the fresh one.
		if(File.Exists(pathSm))
			File.Delete(pathSm);
		while(File.Exists(pathSm))
			yield return 0;
		
		File.WriteAllBytes(pathSm, txData);
		while(!File.Exists(pathSm))
			yield return 0;
		yield return new WaitForSeconds(1);

		Tweet((bool result) => {
			if(res != null)	res(result);
		}, text, pathSm);
	}

	public static void Tweet(OnResult result, string tweet,string mediaPath)
	{
		if(tweetLock)
		{
			// When the lock is held, failure is reported right away and the stored request is left
			// untouched.
			if(result != null) result(false);
			return;
		}
		
		tweetLock = true;
		onResult = result;
		tweetContent = tweet;
		tweetMediaPath = mediaPath;
		Init ();
		TwitterCombo.init( "YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET" );
	}

	private static void Init()
	{
		TwitterManager.twitterInitializedEvent += twitterInitializedEvent;
		TwitterManager.loginSucceededEvent += loginSucceeded;
		TwitterManager.loginFailedEvent += loginFailed;
		TwitterManager.requestDidFinishEvent += requestDidFinishEvent;
		TwitterManager.requestDidFailEvent += requestDidFailEvent;
		TwitterManager.tweetSheetCompletedEvent += tweetSheetCompletedEvent;
	}

	private static void Release()
	{
		TwitterManager.twitterInitializedEvent -= twitterInitializedEvent;
		TwitterManager.loginSucceededEvent -= loginSucceeded;
		TwitterManager.loginFailedEvent -= loginFailed;
		TwitterManager.requestDidFinishEvent -= requestDidFinishEvent;
		TwitterManager.requestDidFailEvent -= requestDidFailEvent;
		TwitterManager.tweetSheetCompletedEvent -= tweetSheetCompletedEvent;
	}

	#region Event Listeners

	static void twitterInitializedEvent()
	{
		Debug.Log( "twitterInitializedEvent" );
		TwitterCombo.showLoginDialog();
	}

	static void loginSucceeded(string username)
	{
		Debug.Log("Successfully logged in to Twitter: " + username );

		// A null or empty media path posts text only.
		if(string.IsNullOrEmpty(tweetMediaPath))
			TwitterCombo.postStatusUpdate(tweetContent);
		else
			TwitterCombo.postStatusUpdate(tweetContent, tweetMediaPath);
	}

	static void loginFailed(string error)
	{
		Debug.Log( "Twitter login failed: " + error );
		if(onResult != null)
		{
			onResult(false);
			// Clearing the callback keeps it from firing twice for one post.
			onResult = null;
		}

		tweetLock = false;

		// Unsubscribing here stops the next Tweet call, which subscribes again, from adding
		// duplicate handlers.
		Release();
	}

	static void requestDidFailEvent( string error )
	{
		Debug.Log("requestDidFailEvent: " + error );
		if(onResult != null)
		{
			onResult(false);
			onResult = null;
		}
		
		tweetLock = false;

		Release();
	}

	static void requestDidFinishEvent(object result)
	{
		if(result != null)
		{
			Debug.Log("requestDidFinishEvent");
			Utils.logObject(result);
		}

		if(onResult != null)
		{
			onResult(true);
			onResult = null;
		}
		
		tweetLock = false;

		Release();
	}

	static void tweetSheetCompletedEvent(bool didSucceed)
	{
		// This event only logs; it neither completes the request nor releases the lock.
		Debug.Log("tweetSheetCompletedEvent didSucceed: " + didSucceed );
	}

	#endregion

	public delegate void OnResult(bool result);
};
