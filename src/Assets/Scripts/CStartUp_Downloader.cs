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

        groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(CGlobalMgr.SaveMgr.saveData.Avator.m_avator_id));
        groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(CGlobalMgr.SaveMgr.saveData.Avator.m_avator_name));
        foreach (var i in CGlobalMgr.SaveMgr.saveData.Avator.AvatorList)
        {
            groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(i.graphicID));
            groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(i.soundID));
        }


        foreach (var i in CGlobalMgr.SongList.m_songs)
        {
			if(i.categoryName=="tutorial"||i.categoryName=="album_tutorial")
			{
				foreach (CLevelRecord record in i.levelPlayableList)
				{
					if (all)
					{
						if (record.enable)
						{
							groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(record.levelUID));
						}
					}
					else
					{
						if (CGlobalMgr.SaveMgr.saveData.Setting.allowDownloadDifferentDifficulty)
						{
							if ((i.id == CGlobalMgr.SaveMgr.saveData.PlayerRecord.freeplaySongID) && (record.attemptCount > 0))
							{
								groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(record.levelUID));
							}
						}
						else
						{
							if ((i.id == CGlobalMgr.SaveMgr.saveData.PlayerRecord.freeplaySongID) && (record.levelUID == CGlobalMgr.SaveMgr.saveData.PlayerRecord.freeplayLevelUID))
							{
								groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(record.levelUID));
							}
						}

					}

				}
				groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(i.graphicID));
				groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(i.graphicID + "_S"));
				groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(i.graphicID + "_noline"));
				groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(i.graphicID + "_line"));
				groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(i.graphicID + "_anim"));
				groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(i.musicID));
			}

        }

        foreach (var i in CGlobalMgr.SongList.m_songs)
        {
            foreach(CLevelRecord record in i.levelPlayableList)
            {
                if (all)
                {
                    if (record.enable)
                    {
                        groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(record.levelUID));
                    }
                }
                else
                {
                    if (CGlobalMgr.SaveMgr.saveData.Setting.allowDownloadDifferentDifficulty)
                    {
                        if ((i.id == CGlobalMgr.SaveMgr.saveData.PlayerRecord.freeplaySongID) && (record.attemptCount > 0))
                        {
                            groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(record.levelUID));
                        }
                    }
                    else
                    {
                        if ( (i.id == CGlobalMgr.SaveMgr.saveData.PlayerRecord.freeplaySongID) && (record.levelUID == CGlobalMgr.SaveMgr.saveData.PlayerRecord.freeplayLevelUID) )
                        {
                                groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(record.levelUID));
                        }
                    }

                }
            }
            groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(i.graphicID));
            groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(i.graphicID + "_S"));
            groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(i.graphicID + "_noline"));
            groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(i.graphicID + "_line"));
            groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(i.graphicID + "_anim"));
            groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(i.musicID));
        }


        foreach (CAvatorList.AvatorInfo avator in CGlobalMgr.AvatorList.avatorList)
        {
            groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(avator.graphicID));
            groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(avator.soundID));
        }


        foreach (CSongList.SongData sd in CGlobalMgr.SongList.m_songs)
        {
            groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(sd.graphicID));
            groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(sd.graphicID+"_noline"));
            groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(sd.graphicID+"_line"));
            groups.Add(CGlobalMgr.SaveMgr.saveData.GetID(sd.musicID+"_S"));
        }


        List<string> groupsRequire = new List<string>();

        
        int count = 0;


        foreach (var i in groups)
        {
            if (CGlobalMgr.AssetBundleManagerUI.NeedDownload(i))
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
                CLoadScene.g_instance.load(ESceneType.Menu);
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
            CGlobalMgr.AssetBundleManagerUI.Qualified(CGlobalMgr.AssetBundleManagerUI.url, update);
            _message.text = CMultiLangMgr.getString("_message_load_bundle", new string[1] { (updateCount + 1) + "/" + count });
            
            Object t = null;
            _loadingBar.gameObject.SetActive(true);
            CLoadPkgMgr.CLoadPkgAsynOp<Object> op=null;
            if (CGlobalMgr.AssetBundleManagerUI.bundles.ContainsKey(update))
            {
                op = CGlobalMgr.AssetBundleManagerUI.Get(update ).LoadAssetAsync<Object>(
              update, null);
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
	                if (op.isDone)
	                    break;
                _loadingBar.setProgress(op.progress % 1);
	                yield return new WaitForSeconds(0.1f);
            }


            if (op == null || (op != null && op.asset == null) || op.asset.name == "TestAudioClip")
            {
                if (op != null)
                    op.Dispose();
                _message.text = CMultiLangMgr.getString("_message_load_bundle_fail", new string[1] { (updateCount + 1) + "/" + count });
                
                Debug.Log(update);
                yield return new WaitForSeconds(3);
                if (goIngame)
                {
                    CLoadScene.g_instance.load(ESceneType.Menu);
                }
                if (res != null)
                {
                    res(true);
                }
                yield break;

            }
            _loadingBar.setProgress(0);
            _loadingBar.gameObject.SetActive(false);
            
			if( CGlobalMgr.SongList.m_songs.Find(m=>m.musicID==update)!=null)
            t = op.asset;
            yield return new WaitForSeconds(0.1f);
            if (update == CGlobalMgr.SaveMgr.saveData.Avator.m_avator_id)
            {
                CGlobalMgr.AssetBundleManagerUI.AtRuntimeProductAvator(TextAsset.Instantiate(t as TextAsset));
            }
            if (update == CGlobalMgr.SaveMgr.saveData.Avator.m_avator_name)
            {
                Debug.Log("  probe 17 *****ddd");
                CGlobalMgr.AssetBundleManagerUI.AtRuntimeProductAvatorName(TextAsset.Instantiate(t as TextAsset));                
            }
            foreach (var i in CGlobalMgr.SaveMgr.saveData.Avator.AvatorList)
            {
                if (update == CGlobalMgr.SaveMgr.saveData.GetID(i.graphicID))
                {
					CGlobalMgr.AssetBundleManagerUI.AtRuntimeProductAvatorSprite(Texture2D.Instantiate(t) as Texture2D, i.graphicID);
                    break;
                }
                if (update == CGlobalMgr.SaveMgr.saveData.GetID(i.soundID))
                {
                    CGlobalMgr.AssetBundleManagerUI.AtRuntimeProductAvatorSound(AudioClip.Instantiate(t as AudioClip), i.soundID);
                    break;
                }
            }

            foreach (var i in CGlobalMgr.SongList.m_songs)
            {
                
                if (update == CGlobalMgr.SaveMgr.saveData.GetID(i.graphicID))
                {
                    CGlobalMgr.AssetBundleManagerUI.AtRuntimeProductSongGraph(Texture2D.Instantiate(t) as Texture2D, i.graphicID);
                    continue;
                }
                if (update == CGlobalMgr.SaveMgr.saveData.GetID(i.musicID))
                {
                    CGlobalMgr.AssetBundleManagerUI.AtRuntimeProductSongSound(AudioClip.Instantiate(t as AudioClip), i.musicID);
                    continue;
                }
                foreach (var j in i.levelList)
                {
                    if (update == CGlobalMgr.SaveMgr.saveData.GetID(j.uid))
                    {
                        CGlobalMgr.AssetBundleManagerUI.AtRuntimeProductSongLevel(TextAsset.Instantiate(t as TextAsset), j.uid);
                        break;
                    }
                }

            }

            for (int k = 0; k < 5; k++)
            {
                yield return new WaitForSeconds(0.1f);
            }
            updateCount++;
            patch++;
            op.Dispose();
        }
        int retryCount = 0;
        _message.text = CMultiLangMgr.getString("_message_login_server");
        while ((retryCount < 10) && !(goIngame && (CGlobalMgr.SaveMgr.saveData.Setting.AutoLoginGPG == false)))
        {
            CGlobalMgr.Server.Start();
            _startBTN.SetActive(false);
            _message.gameObject.SetActive(false);
            syncfinish = false;
            yield return StartCoroutine(Login());
            while (syncfinish == false)
            {
                yield return new WaitForSeconds(0.1f);
            }
            CPlayerInfo.instance.initialize();
            break;
        }

        if (goIngame )
        {
            CLoadScene.g_instance.load(ESceneType.Menu);
        }
        if (res != null)
        {
            res(true);
        }
    }


    public delegate void DOnResult(bool result);

}
