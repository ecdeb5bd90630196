using UnityEngine;
using System.Collections;

using System.Collections.Generic;
public class CStartUp_Downloader : MonoBehaviour
{
    public GameObject _loadingServerMassage;
    public CStartUp_DownloadBar _loadingBar;
    public GameObject _startBTN;
    public TextMesh _message;
    public CUI_Button credit;
    public CUI_Button setting;
    public GameObject onTop;

    public void StartDownload(bool all = false ,bool goIngame = false , DOnResult res = null)
    {
        credit.setEnable(false);
        credit.gameObject.SetActive(false);
        setting.setEnable(false);
        setting.gameObject.SetActive(false);
        onTop.SetActive(false);
        StartCoroutine(StartGameDownloader(all, goIngame, res));

    }


    bool syncfinish;

    IEnumerator Login()
    {
        if (!CNetwork.isNetworkConnected())
        {
            syncfinish = true;
            yield break;
        }

        CServer.Result r = new CServer.Result();

        yield return StartCoroutine(CGlobalMgr.Server.UploadPlayerInfo(true, true, r));
        Debug.Log(r.err);
            

        r = new CServer.Result();

        yield return StartCoroutine(CGlobalMgr.Server.UploadRecord(true, null, r));
        Debug.Log(r.err);
            

        syncfinish = true;


    }




    IEnumerator StartGameDownloader(bool all = false , bool goIngame = false , DOnResult res = null)
    {

        int updateCount= 0;

        List<string> groups = new List<string>();

        groups.Add(CGlobalMgr.SaveMgr.saveData.PlayerInfo.AvatorID);
        groups.Add(CGlobalMgr.SaveMgr.saveData.PlayerInfo.AvatorID);
        foreach (var i in CAvatorList.g_avatorList.avators)
        {
            groups.Add(i.id);
            groups.Add(i.id);
        }


        foreach (var i in CSongList.songList.Songs)
        {
			if(i.Genre=="tutorial"||i.Genre=="album_tutorial")
			{
				foreach (CSongList.MapData record in i.Maps)
				{
					if (all)
					{
						{
							groups.Add(record.id);
						}
					}
					else
					{
						if (CGlobalMgr.SaveMgr.saveData.Setting.allowDownloadDifferentDifficulty)
						{
							if ((i.id == CGlobalMgr.FreePlay.get().songID) && (CGlobalMgr.SaveMgr.saveData.Maps.maps.Exists(m => m.mapID == record.id)))
							{
								groups.Add(record.id);
							}
						}
						else
						{
							if ((i.id == CGlobalMgr.FreePlay.get().songID) && (record.id == i.Maps[CGlobalMgr.FreePlay.get().levelCounter].id))
							{
								groups.Add(record.id);
							}
						}

					}

				}
				groups.Add(i.Cover.id);
				groups.Add(i.Cover.id + "_S");
				groups.Add(i.Cover.id + "_noline");
				groups.Add(i.Cover.id + "_line");
				groups.Add(i.Cover.id + "_anim");
				groups.Add(i.PreviewAudio.id);
			}

        }

        foreach (var i in CSongList.songList.Songs)
        {
            foreach(CSongList.MapData record in i.Maps)
            {
                if (all)
                {
                    {
                        groups.Add(record.id);
                    }
                }
                else
                {
                    if (CGlobalMgr.SaveMgr.saveData.Setting.allowDownloadDifferentDifficulty)
                    {
                        if ((i.id == CGlobalMgr.FreePlay.get().songID) && (CGlobalMgr.SaveMgr.saveData.Maps.maps.Exists(m => m.mapID == record.id)))
                        {
                            groups.Add(record.id);
                        }
                    }
                    else
                    {
                        if ( (i.id == CGlobalMgr.FreePlay.get().songID) && (record.id == i.Maps[CGlobalMgr.FreePlay.get().levelCounter].id) )
                        {
                                groups.Add(record.id);
                        }
                    }

                }
            }
            groups.Add(i.Cover.id);
            groups.Add(i.Cover.id + "_S");
            groups.Add(i.Cover.id + "_noline");
            groups.Add(i.Cover.id + "_line");
            groups.Add(i.Cover.id + "_anim");
            groups.Add(i.PreviewAudio.id);
        }


        foreach (CAvatorList.AvatorInfo avator in CAvatorList.g_avatorList.avators)
        {
            groups.Add(avator.id);
            groups.Add(avator.id);
        }


        foreach (CSongList.SongData sd in CSongList.songList.Songs)
        {
            groups.Add(sd.Cover.id);
            groups.Add(sd.Cover.id+"_noline");
            groups.Add(sd.Cover.id+"_line");
            groups.Add(sd.PreviewAudio.id+"_S");
        }


        List<string> groupsRequire = new List<string>();

        
        int count = 0;


        foreach (var i in groups)
        {
            if (!CGlobalMgr.AssetBundleManagerUI.isCached(i))
                groupsRequire.Add(i);
            count++;
        }

		#if UNITY_ANDROID && !UNITY_EDITOR
        bool bLoginScreen = (goIngame && (CGlobalMgr.SaveMgr.saveData.Setting.AutoLoginGPG == false));
		#else
		bool bLoginScreen = false;
		#endif


        if (groupsRequire.Count == 0 && !bLoginScreen)
        {
            if (goIngame)
            {
                CGlobalMgr.FreePlay.load(GameObject.Find("StartUpRoot"), CGlobalMgr.FreePlay.get().pageType);
            }
            if (res != null)
            {
                res(true);
            }
            yield break;
        }

        int patch = 0;
        while (patch < groups.Count)
        {
			_message.gameObject.SetActive(true);
            string update = groups[patch];
            yield return StartCoroutine(CGlobalMgr.AssetBundleManagerUI.Initialize());
            _message.text = string.Format(CMultiLangMgr.getString("_mess_downloading"), new string[1] { (updateCount + 1) + "/" + count });
            
            _loadingBar.gameObject.SetActive(true);
            AssetBundleManagerUI.LoadClass<Object> op = CGlobalMgr.AssetBundleManagerUI.GetLoadClass<Object>();
            IEnumerator load = null;
            if (System.Array.IndexOf(AssetBundles.AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundles(), update.ToLower()) >= 0)
            {
                load = CGlobalMgr.AssetBundleManagerUI.LoadAync(update.ToLower(), update, op);
            }
            else
            {
                patch++;
                continue;
            }

            while (true)
            {
	                if (op == null)
	                    break;
	                if (!load.MoveNext())
	                    break;
                WWW www;
                _loadingBar.setProgress(AssetBundles.AssetBundleManager.m_DownloadingWWWs.TryGetValue(update.ToLower(), out www) ? www.progress % 1 : 0);
	                yield return load.Current;
            }


            if (op == null || (op != null && op.obj == null) || op.obj.name == "TestAudioClip")
            {
                if (op != null)
                    CGlobalMgr.AssetBundleManagerUI.Unload(update);
                _message.text = string.Format(CMultiLangMgr.getString("_error_download_fail_essential"), new string[1] { (updateCount + 1) + "/" + count });
                
                Debug.Log(update);
                yield return new WaitForSeconds(3);
                if (goIngame)
                {
                    CGlobalMgr.FreePlay.load(GameObject.Find("StartUpRoot"), CGlobalMgr.FreePlay.get().pageType);
                }
                if (res != null)
                {
                    res(true);
                }
                yield break;

            }
            _loadingBar.setProgress(0);
            _loadingBar.gameObject.SetActive(false);
            
            yield return new WaitForSeconds(0.1f);

            for (int k = 0; k < 5; k++)
            {
                yield return new WaitForSeconds(0.1f);
            }
            updateCount++;
            patch++;
            CGlobalMgr.AssetBundleManagerUI.Unload(update);
        }
        int retryCount = 0;
        _message.text = CMultiLangMgr.getString("_wait_gpg_logining");
        while ((retryCount < 10) && !(goIngame && (CGlobalMgr.SaveMgr.saveData.Setting.AutoLoginGPG == false)))
        {
            CGlobalMgr.Server.Reset();
            _startBTN.SetActive(false);
            _message.gameObject.SetActive(false);
            syncfinish = false;
            yield return StartCoroutine(Login());
            while (syncfinish == false)
            {
                yield return new WaitForSeconds(0.1f);
            }
            CPlayerInfo.checkDoubleExp();
            break;
        }

        if (goIngame )
        {
            CGlobalMgr.FreePlay.load(GameObject.Find("StartUpRoot"), CGlobalMgr.FreePlay.get().pageType);
        }
        if (res != null)
        {
            res(true);
        }
    }


    public delegate void DOnResult(bool result);

}
