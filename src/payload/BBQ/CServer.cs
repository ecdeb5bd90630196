/*
 * Runs account login, logout and data sync against two back ends, the c4id and dnx components, as
 * Unity coroutines that poll callbacks frame by frame. Each public operation loops until it
 * succeeds or fails for good, and writes its error text into a Result object the caller supplies.
 * When askRetryIfFailed is set, a failure shows a yes/no box through showError, and a yes restarts
 * the loop from the top. Login state lives in CGlobalMgr.SaveMgr.saveData.LocalData: login type,
 * ac, pw, Google id, id and token. The internal helpers read and overwrite that state and then
 * persist it with Save. Uploads whose error contains "Unauthorized" run LoginDynamix, which first
 * runs LoginC4ID if id or token is missing, and then try the upload once more.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using GooglePlayGames.BasicApi;


public class CServer : MonoBehaviour {
    /// <summary>
    /// Message key that showError passes to CMultiLangMgr.getString for every retry prompt sent
    /// from this class.
    /// </summary>
    private const string MESS_RETRY_LOGIN = "_mess_sync_retry";
    private const string MESS_UPLOAD_FAIL = "_mess_sync_retry";
    /// <summary>
    /// Every operation here uses c4id and dnx directly, with no null check, so both must be
    /// assigned before any method is called.
    /// </summary>
    public C4ID c4id;
    public CDynamixServer dnx;

    /// <summary>
    /// Shared out-parameter for the coroutines, which cannot return values themselves. An err that
    /// is null or empty means success.
    /// </summary>
    public class Result {
        private string _err;
        public string err {
            get {
                // Trimming happens on read. An err of "  " reads back as "", so IsError and every
                // String.IsNullOrEmpty(x.err) check in this class treat it as success.
                return _err==null ? null : _err.Trim();
            }
            set {
                _err = value;
            }
        }

        public bool IsError() {
            return !String.IsNullOrEmpty(err);
        }
    }

    /// <summary>
    /// Output of GetGooglePlayIdAndAuthCode. googleId and authcode are filled only on the path
    /// where err stays null.
    /// </summary>
    public class GetGooglePlayIdAndAuthCode_Result {
        public string err = null;
        public string googleId = null;
        public string authcode = null;
    }

    [Serializable]
    private class PlayerInfoPurchaseRecordClass {
        public string Content;
        public string ItemSku;
        public string OrderID;
        public string ShopType;
        public string ItemType;
        public string Time;
        public int Cost;
        public bool Finished;

        public static PlayerInfoPurchaseRecordClass FromPurchaseRecord(CSaveFactory2.PurchaseRecord pr) {
            PlayerInfoPurchaseRecordClass rec = new PlayerInfoPurchaseRecordClass();
            rec.Content = pr.Content;
            rec.ItemSku = pr.ItemSku;
            rec.OrderID = pr.OrderID;
            rec.ShopType = pr.ShopType.ToString();
            rec.ItemType = pr.ItemType.ToString();
            rec.Time = pr.Time.ToString();
            rec.Cost = pr.Cost;
            rec.Finished = pr.Finished;
            return rec;
        }

        public CSaveFactory2.PurchaseRecord ToPurchaseRecord() {
            CSaveFactory2.PurchaseRecord pr = new CSaveFactory2.PurchaseRecord();
            pr.Content = Content;
            pr.ItemSku = ItemSku;
            pr.OrderID = OrderID;
            // Enum.Parse throws for a string that is neither a member name nor a number, and
            // long.Parse throws for a non-numeric Time, so server records must use names this
            // build defines.
            pr.ShopType = (EShopType)Enum.Parse(typeof(EShopType), ShopType);
            pr.ItemType = (EShopItemType)Enum.Parse(typeof(EShopItemType), ItemType);
            pr.Time = long.Parse(Time);
            pr.Cost = Cost;
            pr.Finished = Finished;
            return pr;
        }
    }

    [Serializable]
    private class PlayerInfoUploadClass {
        public int rank;
        public int exp;
        public List<PlayerInfoPurchaseRecordClass> purchaseRecord = new List<PlayerInfoPurchaseRecordClass>();
    }

    /// <summary>
    /// Halts coroutines on this object and on both back-end components, but keeps their cookies.
    /// Reset does the same and then also clears the cookies.
    /// </summary>
    public void StopAllWork() {
        StopAllCoroutines();
        c4id.StopAllCoroutines();
        dnx.StopAllCoroutines();
    }

    public void ResetCookie() {
        c4id.ResetCookie();
        dnx.ResetCookie();
    }

    public void Reset() {
        StopAllCoroutines();
        c4id.StopAllCoroutines();
        dnx.StopAllCoroutines();
        c4id.ResetCookie();
        dnx.ResetCookie();
    }

    /// <summary>
    /// Callback type for the WithCB wrappers. It receives the finished Result on the frame the
    /// coroutine ends.
    /// </summary>
    public delegate void DServerResult(Result result);
    /// <summary>
    /// Never prompts for a retry. cb runs only after the logout request has answered, which is at
    /// least one frame later.
    /// </summary>
    public void LogoutC4IDWithCB(DServerResult cb)
    {
        StartCoroutine(LogoutC4IDC(false, cb));
    }

    IEnumerator LogoutC4IDC(bool askRetryIfFailed, DServerResult cb)
    {
        Result r = new Result();
        yield return StartCoroutine(LogoutC4ID(askRetryIfFailed, r));
        cb(r);
    }

    /// <summary>
    /// Sends a c4id logout and polls once per frame until the callback sets hasResult. If it fails
    /// and askRetryIfFailed is set, a yes sends the request again; any other answer leaves the
    /// error in out_result. This method leaves the saved id and token untouched; LogoutDynamix
    /// clears them.
    /// </summary>
    public IEnumerator LogoutC4ID(bool askRetryIfFailed, Result out_result)
    {
        while (true)
        {
            out_result.err = null;
            bool hasResult = false;
            c4id.Logout((string err) =>
            {
                out_result.err = err;
                hasResult = true;
            });
            // The cookie is reset right after the request is issued, before the reply arrives, so
            // the local session is dropped whatever the server answers.
            c4id.ResetCookie();
            while (!hasResult)
            {
                yield return 0;
            }
            if (!String.IsNullOrEmpty(out_result.err) && askRetryIfFailed) {
				CShowErrorResult sher = new CShowErrorResult();
                yield return StartCoroutine(showError(true, MESS_RETRY_LOGIN, sher));
                if (sher.yes==true) {
                    continue;
                }
            }
            break;
        }
    }
    /// <summary>
    /// Answer filled by showError: true for YES, false for NO, and null if the box closed through
    /// any other action.
    /// </summary>
    private class CShowErrorResult { public bool? yes = null; }

    //////////////////
    //c4id login 
    public IEnumerator LoginC4ID(bool askRetryIfFailed, Result out_result)
    {
        while (true)
        {
            // Reset
            out_result.err = null;

            CSaveFactory2.SaveData sd = CGlobalMgr.SaveMgr.saveData;
            Result rc = null;

            // A stored Google id means this device logs in through Google. The old id, token and
            // cookies are dropped first, so the later steps must fetch fresh ones.
            if (sd.LocalData.googleId != sd.LocalData.NO_ID && sd.LocalData.googleId != String.Empty) {
                CGlobalMgr.SaveMgr.saveData.LocalData.id = String.Empty;
                CGlobalMgr.SaveMgr.saveData.LocalData.token = String.Empty;
                CGlobalMgr.Server.ResetCookie();

                // With no account yet, a c4id account is created from the Google id and auth code.
                // C4CreateACWithGoogleIdInternal switches LoginType to Google, so the LoginType_No
                // block below is skipped.
                if (sd.LocalData.LoginType == sd.LocalData.LoginType_No) {
                    GetGooglePlayIdAndAuthCode_Result google_result = new GetGooglePlayIdAndAuthCode_Result();
			        // Google sign-in errors are passed straight out here, because
			        // GetGooglePlayIdAndAuthCode has already offered its own retry prompt.
			        yield return StartCoroutine(GetGooglePlayIdAndAuthCode(askRetryIfFailed, google_result));
                    if (!String.IsNullOrEmpty(google_result.err)) {
                        out_result.err = google_result.err;
                        yield break;
                    }
                    rc = new Result();
                    yield return StartCoroutine(C4CreateACWithGoogleIdInternal(google_result.googleId, google_result.authcode, rc));
                    if (!String.IsNullOrEmpty(rc.err)) {
                        if (askRetryIfFailed) {
                            CShowErrorResult sher = new CShowErrorResult();
                            yield return StartCoroutine(showError(true, MESS_RETRY_LOGIN, sher));
                            if (sher.yes == true) {
                                continue;
                            }
                            if (sher.yes == false) {
                                out_result.err = rc.err;
                                yield break;
                            }
                        }
                        else {
                            out_result.err = rc.err;
                            yield break;
                        }
                    }
                }
				else if (sd.LocalData.LoginType == sd.LocalData.LoginType_Gen) {        // Bind two accounts
                    rc = new Result();
                    yield return StartCoroutine(BindGoogleID(askRetryIfFailed, rc));
                    if (rc.IsError()) {
                        out_result.err = rc.err;
                        yield break;
                    }
                }
            }

            // Login not binded account
            if (sd.LocalData.LoginType == sd.LocalData.LoginType_No)
            {
                rc = new Result();
                yield return StartCoroutine(C4CreateACInternal(rc));
                if (!String.IsNullOrEmpty(rc.err))
                {
                    if (askRetryIfFailed)
                    {
                        CShowErrorResult sher = new CShowErrorResult();
                        yield return StartCoroutine(showError(true, MESS_RETRY_LOGIN, sher));
                        if (sher.yes == true)
                        {
                            continue;
                        } else if (sher.yes == false) {
                            out_result.err = rc.err;
                            yield break;
                        }
                    }
                    else
                    {
                        out_result.err = rc.err;
                        yield break;
                    }
                }
            }

            // Logs in with whatever credentials LoginType now selects. For Google this asks Google
            // Play again for a fresh auth code.
            rc = new Result();
            yield return StartCoroutine(C4LoginInternal(rc));
            if (!String.IsNullOrEmpty(rc.err))
            {
                if (askRetryIfFailed)
                {
                    CShowErrorResult sher = new CShowErrorResult();
                    yield return StartCoroutine(showError(true, MESS_RETRY_LOGIN, sher));
                    if (sher.yes == true)
                    {
                        continue;
                    } else if (sher.yes == false) {
                        out_result.err = rc.err;
                        yield break;
                    }
                }
                else
                {
                    out_result.err = rc.err;
                    yield break;
                }
            }
            
            // This step saves userid and token to LocalData. LoginDynamix skips this whole method
            // only when both are non-empty.
            rc = new Result();
            yield return StartCoroutine(C4GetTokenInternal(rc));
            if (!String.IsNullOrEmpty(rc.err))
            {
                if (askRetryIfFailed)
                {
                    CShowErrorResult sher = new CShowErrorResult();
                    yield return StartCoroutine(showError(true, MESS_RETRY_LOGIN, sher));
                    if (sher.yes == true)
                    {
                        continue;
                    }
                    else if (sher.yes == false)
                    {
                        out_result.err = rc.err;
                        yield break;
                    }
                }
                else
                {
                    out_result.err = rc.err;
                    yield break;
                }
            }

            break;
        }
    }

    ////////////////
    // dynamix -> Logout(Sess&PID)

    public void LogoutDynamixWithCB(DServerResult cb)
    {
        StartCoroutine(LogoutDynamixC(false, cb));
    }

    IEnumerator LogoutDynamixC(bool askRetryIfFailed, DServerResult cb)
    {
        Result r = new Result();
        yield return StartCoroutine(LogoutDynamix(askRetryIfFailed, r));
        cb(r);
    }

    /// <summary>
    /// Sends a dnx logout and waits for its callback. Only when it succeeds are the saved id and
    /// token cleared and persisted; a failure that gets no yes leaves local data as it was. Cookies
    /// are not reset here.
    /// </summary>
    public IEnumerator LogoutDynamix(bool askRetryIfFailed, Result out_result) 
    {
        while (true)
        {
            out_result.err = null;
            bool hasResult = false;
            dnx.Logout((string err) =>
            {
                out_result.err = err;
                hasResult = true;
            });
            while (!hasResult)
            {
                yield return 0;
            }
            if (!String.IsNullOrEmpty(out_result.err)) {
                if (askRetryIfFailed)
                {
                    CShowErrorResult sher = new CShowErrorResult();
                    yield return StartCoroutine(showError(true, MESS_RETRY_LOGIN, sher));
                    if (sher.yes == true)
                    {
                        continue;
                    }
                }
            }
            else
            {
                CGlobalMgr.SaveMgr.saveData.LocalData.id = String.Empty;
                CGlobalMgr.SaveMgr.saveData.LocalData.token = String.Empty;
                CGlobalMgr.SaveMgr.Save();
            }
            break;
        }
    }

	
    ///////////////////

    public IEnumerator LoginDynamix(bool askRetryIfFailed, Result out_result)
    {
        while (true)
        {
            // Reset
            out_result.err = null;
            Result rc;
            // Check Login 
            rc = new Result();

            CSaveFactory2.SaveData sd = CGlobalMgr.SaveMgr.saveData;
            if (String.IsNullOrEmpty(sd.LocalData.id) || String.IsNullOrEmpty(sd.LocalData.token))
            {
                // LoginC4ID gets the same askRetryIfFailed flag, so its failures have already been
                // prompted. The error is returned without a second prompt.
                yield return StartCoroutine(LoginC4ID(askRetryIfFailed, rc));
                if (!String.IsNullOrEmpty(rc.err))
                {
                    out_result.err = rc.err;
                    yield break;
                }
            }

            rc = new Result();
            yield return StartCoroutine(DyLoginInternal(rc));
            if (!String.IsNullOrEmpty(rc.err))
            {
                CGlobalMgr.SaveMgr.saveData.LocalData.id = String.Empty;
                CGlobalMgr.SaveMgr.saveData.LocalData.token = String.Empty;
                CGlobalMgr.SaveMgr.Save();
                if (askRetryIfFailed)
                {
                    CShowErrorResult sher = new CShowErrorResult();
                    yield return StartCoroutine(showError(true, MESS_RETRY_LOGIN, sher));
                    if (sher.yes == true)
                    {
                        continue;
                    } else if (sher.yes == false) {
                        out_result.err = rc.err;
                        yield break;
                    }
                }
                else
                {
                    out_result.err = rc.err;
                    yield break;
                }
            }

            break;
        }
    }

    /// <summary>
    /// Works in two phases, each polled once per frame: sign in to Google Play Games unless already
    /// signed in, then request a server auth code. Callbacks report failure by setting actionFail,
    /// and the loops check it after each yield. On success, googleId comes from GetUserId and
    /// authcode from the returned code.
    /// </summary>
    public IEnumerator GetGooglePlayIdAndAuthCode(bool askRetryIfFailed, GetGooglePlayIdAndAuthCode_Result out_rc) {
		while (true) {
			// Reset
			out_rc.err = null;
            bool actionFail = false;
            bool retry = false;
            // The authenticate callback marks failure only if the player is still not signed in.
            // The wait loop below ends as soon as isAuthenticated becomes true.
            if (!CGooglePlayGameMgr.isAuthenticated()) {
                CGooglePlayGameMgr.Authenticate( (bool yes) => {
                    Debug.Log("Google Login : " + yes + " " + CGooglePlayGameMgr.isAuthenticated());
                    if (!CGooglePlayGameMgr.isAuthenticated()) {
                        actionFail = true;
                    }
                }, true, true);
            }
            // A yes on the prompt breaks to the outer loop through retry, which starts
            // authentication again from scratch.
            while(!CGooglePlayGameMgr.isAuthenticated()) {
                yield return 0;
                if (actionFail) {
                    if (askRetryIfFailed) {
                        CShowErrorResult sher = new CShowErrorResult();
                        yield return StartCoroutine(showError(true, MESS_RETRY_LOGIN, sher));
                        if (sher.yes == true) {
                            retry = true;
                            break;
                        } else if (sher.yes == false) {
                            out_rc.err = "Google Login Fail";
                            yield break;
                        }
                    } else {
                        out_rc.err = "Google Login Fail";
                        yield break;
                    }
                }
            }
            if (retry) {
                continue;
            }

			actionFail = false;
			string code = String.Empty;
			// The code counts as failed only for statuses other than Success and SuccessCached.
			// The wait loop below ends once a non-empty code has been stored.
			CGooglePlayGameMgr.getPlayGamesPlatform().GetServerAuthCode((CommonStatusCodes state, string c) => {
				code = c;
				if (state != CommonStatusCodes.Success && state != CommonStatusCodes.SuccessCached) {
					actionFail = true;
				}

			});
			while (String.IsNullOrEmpty(code)) {
				yield return 0;
				if (actionFail) {
					if (askRetryIfFailed) {
						CShowErrorResult sher = new CShowErrorResult();
						yield return StartCoroutine(showError(true, MESS_RETRY_LOGIN, sher));
						if (sher.yes == true) {
							retry = true;
							break;
						} else if (sher.yes == false) {
							out_rc.err = "Google Login Fail";
							yield break;
						}
					} else {
						out_rc.err = "Google Login Fail";
						yield break;
					}
				}
			}
			if (retry) {
				continue;
			}
            out_rc.googleId = CGooglePlayGameMgr.getPlayGamesPlatform().GetUserId();
            out_rc.authcode = code;
            break;
		}
    }

    /// <summary>
    /// Links a generated c4id account to Google Play. It fetches the Google id and auth code, then
    /// logs in with the saved Gen credentials, because LoginType is still Gen at this point. Only
    /// then does it send BindGooglePlay. On a successful bind it switches LoginType to Google,
    /// stores the Google id, clears id, token and cookies, and saves. That makes the next
    /// C4LoginInternal use Google credentials and C4GetTokenInternal fetch a new token.
    /// </summary>
    public IEnumerator BindGoogleID(bool askRetryIfFailed, Result out_result) {
        while (true)
        {
            // Reset
            out_result.err = null;

            GetGooglePlayIdAndAuthCode_Result google_result = new GetGooglePlayIdAndAuthCode_Result();
			yield return StartCoroutine(GetGooglePlayIdAndAuthCode(askRetryIfFailed, google_result));
            if (!String.IsNullOrEmpty(google_result.err)) {
                out_result.err = google_result.err;
                yield break;
            }

            Result rc = new Result();
            yield return StartCoroutine(C4LoginInternal(rc));
            if (rc.IsError()) 
            {
                if (askRetryIfFailed)
                {
                    CShowErrorResult sher = new CShowErrorResult();
                    yield return StartCoroutine(showError(true, MESS_RETRY_LOGIN, sher));
                    if (sher.yes == true)
                    {
                        continue;
                    }
                    else if (sher.yes == false)
                    {
                        out_result.err = rc.err;
                        yield break;
                    }
                }
                else
                {
                    out_result.err = rc.err;
                    yield break;
                }
            }

            // Bind errors are copied to out_result without a prompt, and the loop ends after the
            // callback either way.
            bool bindDone = false;
            c4id.BindGooglePlay(google_result.googleId, google_result.authcode, (string err) => {
                if (String.IsNullOrEmpty(err)) {
                    CGlobalMgr.SaveMgr.saveData.LocalData.LoginType = CGlobalMgr.SaveMgr.saveData.LocalData.LoginType_Google;
                    CGlobalMgr.SaveMgr.saveData.LocalData.googleId = google_result.googleId;
                    CGlobalMgr.SaveMgr.saveData.LocalData.id = String.Empty;
                    CGlobalMgr.SaveMgr.saveData.LocalData.token = String.Empty;
                    ResetCookie();
                    CGlobalMgr.SaveMgr.Save();
				} else {
					out_result.err = err;
				}
				bindDone = true;
			});
            while (!bindDone) {
                yield return 0;
            }
            break;
        }
    }

    ///////////

    public void UploadRecordWithCB(bool askRetryIfFailed, string mapid, DServerResult cb)
    {
        StartCoroutine(UploadRecordC(askRetryIfFailed, mapid, cb));
    }

    IEnumerator UploadRecordC(bool askRetryIfFailed, string mapid, DServerResult cb)
    {
        Result rc = new Result();
        yield return StartCoroutine(UploadRecord(askRetryIfFailed, mapid, rc));
        cb(rc);
    }

    /// <summary>
    /// With a map id, only that map's record is uploaded, and the server is not asked for records.
    /// With a null or empty id, every scored map is uploaded and the server records are requested
    /// back. An "Unauthorized" error triggers LoginDynamix and one more upload attempt. If that
    /// re-login fails, its error is stored and the loop ends without another prompt, since
    /// LoginDynamix prompted already.
    /// </summary>
    public IEnumerator UploadRecord(bool askRetryIfFailed, string mapid, Result out_result)
    {
        while (true)
        {
            // Reset
            out_result.err = null;

            Result rc = new Result();

            List<string> maps = new List<string>();
            maps.Add(mapid);
            if (!String.IsNullOrEmpty(mapid))
            {
                yield return StartCoroutine(DyUploadRecordInternal(rc, maps, false));
            }
            else
            {
                yield return StartCoroutine(DyUploadRecordInternal(rc, null, true));
            }
            if (!String.IsNullOrEmpty(rc.err))
            {
                // An expired session is recognised by the substring "Unauthorized" in the error
                // text. Any other error goes to the ordinary retry prompt further down.
                if (rc.err.Contains("Unauthorized"))
                {
                    rc = new Result();
                    yield return StartCoroutine(LoginDynamix(askRetryIfFailed, rc));
                    if (String.IsNullOrEmpty(rc.err)) {
                        // OK
                        rc = new Result();
                        if (!String.IsNullOrEmpty(mapid))
                        {
                            yield return StartCoroutine(DyUploadRecordInternal(rc, maps, false));
                        }
                        else
                        {
                            yield return StartCoroutine(DyUploadRecordInternal(rc, null, true));
                        }
                        if (!String.IsNullOrEmpty(rc.err))
                        {
                            if (askRetryIfFailed)
                            {
                                CShowErrorResult sher = new CShowErrorResult();
                                yield return StartCoroutine(showError(true, MESS_RETRY_LOGIN, sher));
                                if (sher.yes == true)
                                {
                                    continue;
                                }
                                else if (sher.yes == false)
                                {
                                    out_result.err = rc.err;
                                    yield break;
                                }
                            }
                            else
                            {
                                out_result.err = rc.err;
                                yield break;
                            }
                        }
                    } else {
                        // Failed
                        out_result.err = rc.err;
                    }
                }
                else if (askRetryIfFailed)
                {
                    CShowErrorResult sher = new CShowErrorResult();
                    yield return StartCoroutine(showError(true, MESS_RETRY_LOGIN, sher));
                    if (sher.yes == true)
                    {
                        continue;
                    }
                    else if (sher.yes == false)
                    {
                        out_result.err = rc.err;
                        yield break;
                    }
                }
                else
                {
                    out_result.err = rc.err;
                    yield break;
                }
            }

            break;

        }
    }

    ///////////////////////

    public void UploadPlayerInfoWithCB(bool askRetryIfFailed, bool getRecord, DServerResult cb)
    {
        StartCoroutine(UploadPlayerInfoC(askRetryIfFailed, getRecord, cb));
    }

    IEnumerator UploadPlayerInfoC(bool askRetryIfFailed, bool getRecord, DServerResult cb)
    {
        Result rc = new Result();
        yield return StartCoroutine(UploadPlayerInfo(askRetryIfFailed, getRecord, rc));
        cb(rc);
    }

    /// <summary>
    /// Same control flow as UploadRecord, applied to player info. getRecord is passed through to
    /// request the server copy for merging.
    /// </summary>
    public IEnumerator UploadPlayerInfo(bool askRetryIfFailed, bool getRecord, Result out_result)
    {
        while (true)
        {
            // Reset
            out_result.err = null;

            Result rc = new Result();

            yield return StartCoroutine(DyUploadPlayerInfoInternal(rc, getRecord));

            if (!String.IsNullOrEmpty(rc.err))
            {
                if (rc.err.Contains("Unauthorized"))
                {
                    rc = new Result();
                    yield return StartCoroutine(LoginDynamix(askRetryIfFailed, rc));
                    if (String.IsNullOrEmpty(rc.err))
                    {
                        // OK
                        rc = new Result();
                        yield return StartCoroutine(DyUploadPlayerInfoInternal(rc, getRecord));
                        if (!String.IsNullOrEmpty(rc.err))
                        {
                            if (askRetryIfFailed)
                            {
                                CShowErrorResult sher = new CShowErrorResult();
                                yield return StartCoroutine(showError(true, MESS_RETRY_LOGIN, sher));
                                if (sher.yes == true)
                                {
                                    continue;
                                }
                                else if (sher.yes == false)
                                {
                                    out_result.err = rc.err;
                                    yield break;
                                }
                            }
                            else
                            {
                                out_result.err = rc.err;
                                yield break;
                            }
                        }
                    } else {
                        // Failed
                        out_result.err = rc.err;
                    }
                }
                else if (askRetryIfFailed)
                {
                    CShowErrorResult sher = new CShowErrorResult();
                    yield return StartCoroutine(showError(true, MESS_RETRY_LOGIN, sher));
                    if (sher.yes == true)
                    {
                        continue;
                    }
                    else if (sher.yes == false)
                    {
                        out_result.err = rc.err;
                        yield break;
                    }
                }
                else
                {
                    out_result.err = rc.err;
                    yield break;
                }
            }

            break;
        }
    }

    /////
    IEnumerator showError(bool userInput, string errCode, CShowErrorResult res)
    {
        bool closed = false;
        // errCode is a key looked up in CMultiLangMgr, not the text shown. Any action dismisses
        // the box; only YES and NO set res.yes.
        CUILayer.MessageBox(CMultiLangMgr.getString(errCode), userInput ? CUI_MessageBox.MB_Type.YES_NO : CUI_MessageBox.MB_Type.NONE, (CUI_MessageBox mb, CUI_MessageBox.MB_ActionType action) => {
            if (action == CUI_MessageBox.MB_ActionType.YES) {
                res.yes = true;
            } else if (action == CUI_MessageBox.MB_ActionType.NO) {
                res.yes = false;
            }
            mb.Dismiss();
            closed = true;
        });
        while (!closed) {
            yield return 0;
        }
    }

    //////////////////////
    /// Dynamix func

    private IEnumerator DyUploadRecordInternal(Result rc, List<string> specificMapid, bool getRecord)
    {
        CSaveFactory2.SaveData sd = CGlobalMgr.SaveMgr.saveData;

        // userID is captured before the request, so the comparison after the reply can detect a
        // different account having been saved during the wait.
        string userID = sd.LocalData.id;

        rc.err = null;

        // Create list
        CSaveFactory2.MapList ml = sd.Maps.Create();
        if (specificMapid == null || specificMapid.Count==0) {
            for (int i=0; i<sd.Maps.Count; i++) {
                if (sd.Maps[i].HighScore>0) {
                    ml.maps.Add(sd.Maps[i]);
                }
                // Yields at i = 0, 20, 40 and so on to spread the scan across frames. For example,
                // 100 maps cost 5 extra frames.
                if ((i%20)==0) {
                    yield return 0;
                }
            }
            // If no map has a score and nothing is requested back, the method returns with err
            // null and sends no request at all.
            if (!getRecord && ml.Count==0) {
                yield break;
            }
        } else {
            for (int i=0; i<specificMapid.Count; i++) {
                ml.maps.Add(sd.Maps[specificMapid[i]]);
            }
            if (ml.Count==0) {
                rc.err = "Map not found";
                yield break;
            }
        }

        byte[] bs = JsonUtility.ToJson(ml).Zip();

        CDynamixServer.UploadRecord_Result result = null;
        dnx.UploadRecord(sd.Version, bs, getRecord, (CDynamixServer.UploadRecord_Result r) =>
        {
            result = r;
        });

        while (result==null) {
            yield return 0;
        }

        if (!String.IsNullOrEmpty(result.err))
        {
            rc.err = result.err;
            yield break;
        }

        // Checked only when an id existed at the start. An empty starting id skips the check.
        if (!String.IsNullOrEmpty(userID) && userID != CGlobalMgr.SaveMgr.saveData.LocalData.id)
        {
            rc.err = "Id not same";
            yield break;
        }

        if (result.data!=null) {
            // result.data is unzipped with CStringExtension.Unzip, the counterpart of the Zip used
            // on the upload body.
            CSaveFactory2.MapList newmaplist = JsonUtility.FromJson<CSaveFactory2.MapList>(CStringExtension.Unzip(result.data));
            yield return 0;

            sd = CGlobalMgr.SaveMgr.saveData;
            foreach (CSaveFactory2.MapData m in newmaplist.maps) {
                CSaveFactory2.MapData md = sd.Maps[m.mapID];
                // A strictly higher server score wins. For example, local 900 and server 1200
                // copies all six fields; server 900 or lower keeps the local data.
                if (m.HighScore>md.HighScore) {
                    md.HighScore = m.HighScore;
                    md.Prefect = m.Prefect;
                    md.Good = m.Good;
                    md.Miss = m.Miss;
                    md.Combo = m.Combo;
                    md.ModHighScore = m.ModHighScore;
                }
            }
            CGlobalMgr.SaveMgr.saveData.LocalData.LastUploadrecord = DateTime.Now.Ticks;
            CGlobalMgr.SaveMgr.Save();	// don't guarantee -> later login will Get best record
            yield return 0;
        }
    }

    /// <summary>
    /// Sends rank, experience and every local purchase record, zipped as JSON, and waits for the
    /// reply. Returned data is merged only if the logged-in id is unchanged. A purchase record is
    /// added when Contain finds no match for it. Rank and experience follow the server only when
    /// the server is ahead.
    /// </summary>
    private IEnumerator DyUploadPlayerInfoInternal(Result rc, bool getRecord)
    {
        CSaveFactory2.SaveData sd = CGlobalMgr.SaveMgr.saveData;

        string userID = sd.LocalData.id;

        // Player Info
        PlayerInfoUploadClass pi = new PlayerInfoUploadClass();
        pi.rank = sd.PlayerInfo.Rank;
        pi.exp = sd.PlayerInfo.Experience;

        for (int i=0; i<sd.PlayerInfo.PurchaseRecord.Count; i++) {
            CSaveFactory2.PurchaseRecord pr = sd.PlayerInfo.PurchaseRecord[i];
            pi.purchaseRecord.Add(PlayerInfoPurchaseRecordClass.FromPurchaseRecord(pr));
        }

        byte[] bs = JsonUtility.ToJson(pi).Zip();

        CDynamixServer.UploadRecord_Result result = null;
        dnx.UploadPlayerData(bs, getRecord, (CDynamixServer.UploadRecord_Result r) =>
        {
            result = r;
        });
        while (result==null) {
            yield return 0;
        }

        if (!String.IsNullOrEmpty(result.err))
        {
            rc.err = result.err;
            yield break;
        }

        if (!String.IsNullOrEmpty(userID) && userID != CGlobalMgr.SaveMgr.saveData.LocalData.id)
        {
            rc.err = "Id not same";
            yield break;
        }

        if (result.data!=null) {
            PlayerInfoUploadClass playerInfo = JsonUtility.FromJson<PlayerInfoUploadClass>(CStringExtension.Unzip(result.data));
            yield return 0;
            CSaveFactory2.PurchaseRecordList purchasedRecordList = CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord;
            // Records are converted back through ToPurchaseRecord, and only those for which
            // Contain returns null are appended, so matching records are not duplicated.
            foreach (var pr in playerInfo.purchaseRecord) {
                CSaveFactory2.PurchaseRecord p = pr.ToPurchaseRecord();
                if (purchasedRecordList.Contain(p)==null) {
                    purchasedRecordList.Add(p);
                }
            }
            // For Rank, up only
            if (playerInfo.rank>CGlobalMgr.SaveMgr.saveData.PlayerInfo.Rank) {
                // For example, local rank 5 with 300 exp: a server rank 6 with 10 exp replaces
                // both values. Rank 5 with 450 exp raises only the exp. Rank 4 with 999 exp
                // changes nothing.
                CGlobalMgr.SaveMgr.saveData.PlayerInfo.Rank = playerInfo.rank;
                CGlobalMgr.SaveMgr.saveData.PlayerInfo.Experience = playerInfo.exp;
            } else if (playerInfo.rank==CGlobalMgr.SaveMgr.saveData.PlayerInfo.Rank && playerInfo.exp>CGlobalMgr.SaveMgr.saveData.PlayerInfo.Experience) {
                CGlobalMgr.SaveMgr.saveData.PlayerInfo.Experience = playerInfo.exp;
            }
            CGlobalMgr.SaveMgr.saveData.LocalData.LastUploadPlayerInfo = DateTime.Now.Ticks;
            CGlobalMgr.SaveMgr.Save();	// don't guarantee -> later login will Get best record
            yield return 0;
        }
    }

    /// <summary>
    /// Logs into dnx with the saved id and token and waits until the callback sets loginRes. When
    /// both an error text and a false result arrive, "Dy Login Fail" is assigned second and
    /// replaces the error text.
    /// </summary>
    private IEnumerator DyLoginInternal(Result rc)
    {
        CSaveFactory2.SaveData sd = CGlobalMgr.SaveMgr.saveData;

        string error = String.Empty;
        bool? loginRes = null;
        dnx.Login(sd.LocalData.id, sd.LocalData.token, (string err, bool result) =>
        {
            error = err;
            loginRes = result;
        });
        while (loginRes==null) {
            yield return 0;
        }
        if (!String.IsNullOrEmpty(error) || loginRes==false)
        {
            if (!String.IsNullOrEmpty(error))
            {
                rc.err = error;
            }
            if (loginRes==false)
            {
                rc.err = "Dy Login Fail";
            }
            yield break;
        }
    }

    /// <summary>
    /// Picks credentials by LoginType. Gen and Acpw both use the saved ac and pw, but with
    /// different user types. Google fetches a fresh Google id and auth code and sends them in place
    /// of ac and pw. Any other type, including LoginType_No, fails with "Unknown Error". As in
    /// DyLoginInternal, a false result replaces any error text with "Login Fail".
    /// </summary>
    private IEnumerator C4LoginInternal(Result rc)
    {
        rc.err = null;

        string ac = String.Empty;
        string pw = String.Empty;
        CSaveFactory2.SaveData sd = CGlobalMgr.SaveMgr.saveData;

        C4ID.UserType ut = C4ID.UserType.Gen;
        if (sd.LocalData.LoginType == sd.LocalData.LoginType_Gen)
        {
            ac = sd.LocalData.ac;
            pw = sd.LocalData.pw;
            ut = C4ID.UserType.Gen;
        }
        else if (sd.LocalData.LoginType == sd.LocalData.LoginType_Acpw)
        {
            ac = sd.LocalData.ac;
            pw = sd.LocalData.pw;
            ut = C4ID.UserType.AcPw;
        }
        else if (sd.LocalData.LoginType == sd.LocalData.LoginType_Google)
        {
            ut = C4ID.UserType.GoogleID;
            GetGooglePlayIdAndAuthCode_Result google_result = new GetGooglePlayIdAndAuthCode_Result();
			// Passes false so no prompt opens inside this helper. The calling methods hold the
			// retry prompts.
			yield return StartCoroutine(GetGooglePlayIdAndAuthCode(false, google_result));
            if (!String.IsNullOrEmpty(google_result.err)) {
                rc.err = google_result.err;
                yield break;
            }
            ac = google_result.googleId;
            pw = google_result.authcode;
        }
        else
        {
            rc.err = "Unknown Error";
            yield break;
        }

        string error = String.Empty;
        bool? loginRes = null;
        c4id.Login(ut, ac, pw, (string err, bool result) =>
        {
            error = err;
            loginRes = result;
        });
        while (loginRes == null)
        {
            yield return 0;
        }
        if (!String.IsNullOrEmpty(error) || loginRes == false)
        {
            if (!String.IsNullOrEmpty(error))
            {
                rc.err = error;
            }
            if (loginRes == false)
            {
                rc.err = "Login Fail";
            }
            yield break;
        }
    }

    /// <summary>
    /// Requests a new c4id user for the Google id and auth code. On success it only records
    /// LoginType Google and the Google id, then saves; nothing else in the result is used.
    /// </summary>
    private IEnumerator C4CreateACWithGoogleIdInternal(string googleId, string code, Result rc) {
        CSaveFactory2.SaveData sd = CGlobalMgr.SaveMgr.saveData;
        C4ID.GetNewUserGoogleId_Result getNewUser = null;
        c4id.GetNewUserGoogleId(googleId, code,
            (C4ID.GetNewUserGoogleId_Result g) => {
                getNewUser = g;
            });
        while (getNewUser == null)
        {
            yield return 0;
        }
        if (!String.IsNullOrEmpty(getNewUser.err))
        {
            rc.err = getNewUser.err;
            Debug.LogWarning("Get new C4ID(Google) fail");
            yield break;
        }
        sd.LocalData.LoginType = sd.LocalData.LoginType_Google;
        sd.LocalData.googleId = googleId;
        CGlobalMgr.SaveMgr.Save();
    }
    /// <summary>
    /// Requests a new generated c4id user, then saves its username and password as ac and pw with
    /// LoginType Gen. C4LoginInternal later reads these saved values back.
    /// </summary>
    private IEnumerator C4CreateACInternal(Result rc)
    {
        CSaveFactory2.SaveData sd = CGlobalMgr.SaveMgr.saveData;
        C4ID.GetNewUser_Result getNewUser = null;
        c4id.GetNewUser(
            (C4ID.GetNewUser_Result g) => {
                getNewUser = g;
        });
        while (getNewUser == null)
        {
            yield return 0;
        }
        if (!String.IsNullOrEmpty(getNewUser.err))
        {
            rc.err = getNewUser.err;
            Debug.LogWarning("Get new C4ID fail");
            yield break;
        }
        sd.LocalData.LoginType = sd.LocalData.LoginType_Gen;
        sd.LocalData.ac = getNewUser.username;
        sd.LocalData.pw = getNewUser.password;
        CGlobalMgr.SaveMgr.Save();
    }

    /// <summary>
    /// In LoginC4ID this runs only after C4LoginInternal succeeds. On success it saves userid as
    /// LocalData.id along with the token, the pair that DyLoginInternal sends to dnx.
    /// </summary>
    private IEnumerator C4GetTokenInternal(Result rc)
    {
        CSaveFactory2.SaveData sd = CGlobalMgr.SaveMgr.saveData;
        C4ID.GetToken_Result getToken = null;
        c4id.GetToken(
            (C4ID.GetToken_Result g) => {
                getToken = g;
        });
        while (getToken == null)
        {
            yield return 0;
        }
        if (!String.IsNullOrEmpty(getToken.err))
        {
            rc.err = getToken.err;
            Debug.LogWarning("Get Token fail : " + getToken.err);
            yield break;
        }
        sd.LocalData.id = getToken.userid;
        sd.LocalData.token = getToken.token;
        CGlobalMgr.SaveMgr.Save();
    }
}
