/*
 * Runs the free-play song select scene. On Awake it starts a load coroutine that picks the
 * difficulty level to resume, builds and sorts the song list, waits for any preview clip load, and
 * then sets m_setupEnd, either at once or when the loading screen calls back. The current song
 * index, level index, song id, sort type and sort direction are kept in CGlobalMgr.FreePlay rather
 * than here, so a re-sort or a scene reload can find the same song again. Each selection change
 * refreshes the centre and neighbour covers, the song bar and the start overlay. Preview clips are
 * loaded on demand through a queue that keeps at most three in memory.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

/// <summary>
/// Reached from other code through CSingleton&lt;CFreePlaySceneMgr&gt;.Instance, which is also how
/// the title button handler in Awake reads its flags.
/// </summary>
public class CFreePlaySceneMgr : CSingleton<CFreePlaySceneMgr> 
{
    /// <summary>
    /// Scene objects set in the Inspector and reached through _ref; SortSong, resetSong, setSong
    /// and setSongLevel push their updates into these components.
    /// </summary>
    [System.Serializable]
    public class ReferenceObject 
    {
        public CFP_SongMove_Float m_songMove_float;
        public Camera cam;

        public CFP_Cover m_cover;
        public CFP_Cover m_coverUp;
        public CFP_Cover m_coverLow;

        public CFP_SongBar m_songBar;
        public CFP_SongList m_songList;

        public CFP_StartOverlay m_startOverlay;

        public CUI_Button m_toTitle;

        public CFP_SongAssetMgr songAseetMgr;

        public CFP_LevelBtn m_levelBtn;
    }    
    
	public ReferenceObject _ref = new ReferenceObject();
	
	public float songListAppearTime = 1f;
	/// <summary>
	/// Set to true when the title button starts leaving the scene, which stops a second press from
	/// starting the exit again; nothing in this class sets it back to false.
	/// </summary>
	public bool m_actionBlock = false;
	
    public AudioClip m_songSelectionSound;
    public AudioClip m_changeSongSound;
    public AudioClip m_failSound;
    
    [HideInInspector]
    public Color[] levelColor;

    /// <summary>
    /// Difficulty used to choose each song's map when sorting by level, score or miss, and when
    /// picking the level index after a song change. load sets it from the page, and setSongLevel
    /// replaces it with the level the player cycled to.
    /// </summary>
    public EMapLevelName m_currentLeveName = EMapLevelName.BASIC;

    /// <summary>
    /// Rebuilt by SortSong on every call. Each entry is a clone of a song-list entry whose Maps
    /// holds only the regular or only the extra maps, so m_songCounter and m_levelCounter index
    /// this list and not the master list.
    /// </summary>
    public List<CSongList.SongData> m_songs = new List<CSongList.SongData>();
    [HideInInspector]
    public bool m_setupEnd = false;

    /// <summary>
    /// Cache of loaded preview clips keyed by preview id, oldest first; LoadPreview appends to it
    /// and trims it to three entries.
    /// </summary>
    private List<audioClipData> _audioClips = new List<audioClipData>();
    private class audioClipData
    {
        public string id;
        public AudioClip ac;
    }
    
    public EFreePlayPage pageType
    {
        get{return CGlobalMgr.FreePlay.get().pageType;}
    }
    public EFreePlaySort sortType
    {
        get { return CGlobalMgr.FreePlay.get().sortType; }
        set { CGlobalMgr.FreePlay.get().sortType = value; }
    }
    public bool sortAscend
    {
        get { return CGlobalMgr.FreePlay.get().sortAscend; }
        set { CGlobalMgr.FreePlay.get().sortAscend = value; }
    }

    #region AudioClip
    private bool loadingPreview = false;
    /// <summary>
    /// Returns the cached clip for the current song's preview id. On a miss it starts LoadPreview
    /// and returns null, so a caller gets the clip only from a later read after the load finishes.
    /// </summary>
    public AudioClip m_currentAudio
    {
        get
        {
            for (int i = 0; i < _audioClips.Count; i++)
            {
                if (_audioClips[i].id == m_currentSong.PreviewAudio.id)
                {
                    return _audioClips[i].ac;
                }
            }
            StartCoroutine(LoadPreview(m_currentSong.PreviewAudio.id));
            return null;
        }
    }

    private List<string> previewToLoad = new List<string>();
    /// <summary>
    /// Loads the preview.  Maintains loading queue, unloads the first one on queue if it gets too big.
    /// </summary>
    /// <param name="id">Identifier.</param>
    private IEnumerator LoadPreview(string id)
    {
        // Duplicate requests are dropped, so reading m_currentAudio several times before a load
        // finishes queues the id only once.
        if (!previewToLoad.Contains(id))
        {
            previewToLoad.Add(id);
        }

        // Only one loading loop runs at a time; a later call just adds its id and returns, and the
        // loop already running picks that id up before it ends.
        if (!loadingPreview)
        {
            loadingPreview = true;

            while (previewToLoad.Count > 0)
            {
                var preview = new CLoadPkgMgr.CLoadPkgAsynOp<AudioClip>();
                // The id stays at index 0 while it loads, so ids added during the wait go in
                // behind it and are handled in request order.
                yield return StartCoroutine(preview.getAsyn(previewToLoad[0]));

                var acd = new audioClipData();
                acd.id = previewToLoad[0];
                acd.ac = preview.obj;
                _audioClips.Add(acd);
                // The id leaves the queue only after its clip is in the cache, so the loop ends
                // when everything queued has been loaded.
                previewToLoad.RemoveAt(0);

                #region preview bus size limit
                // Keeps at most three clips. Example: with A, B and C cached, loading D makes four
                // entries, so A's audio data is unloaded and A is removed, leaving B, C and D.
                if (_audioClips.Count > 3)
                {
                    _audioClips[0].ac.UnloadAudioData();
                    Resources.UnloadAsset(_audioClips[0].ac);
                    _audioClips[0].ac = null;

                    _audioClips.RemoveAt(0);
                }
                #endregion
            }
            // Cleared only after the queue is empty; load waits on this flag before it broadcasts
            // FreePlayLoadEnded.
            loadingPreview = false;
        }
    }
    #endregion  //AudioClip

    #region sort related

    public CSongList.MapData m_currentMap
    {
        get
        {
            // Indexes the current song's page-filtered Maps with the shared level index; resetSong
            // and setSong set that index to 0 when it is past the end of the new song's maps.
            return m_currentSong.Maps[m_levelCounter];
        }
    }
    
    /// <summary>
    /// Kept in global free-play state, so the selected position survives leaving and re-entering
    /// the scene; SortSong moves it to follow the stored song id.
    /// </summary>
    public int m_songCounter
    {
        get {return CGlobalMgr.FreePlay.get().songCounter;}
        set{ CGlobalMgr.FreePlay.get().songCounter = value; }
    }
    
    public int m_levelCounter 
    {
        get
        {
            return CGlobalMgr.FreePlay.get().levelCounter;
        }
        set
        {
            CGlobalMgr.FreePlay.get().levelCounter = value;
        }
    }
    
    public CSongList.SongData m_currentSong
	{
		get
		{
            // Needs m_songs to hold at least one entry and m_songCounter to be within its range.
            return m_songs[m_songCounter];
		}
	}
    #endregion  //sort related


    /// <summary>
    /// Started from Awake. Its steps run in order: finish the network save load, fill levelColor,
    /// pick the resume level, sort (which also selects a song and may queue a preview), wait for
    /// previews, broadcast, and finally allow input through m_setupEnd.
    /// </summary>
    IEnumerator load()
    {
        CGlobalMgr.NetworkSave.CompleteLoad();

        // Each yield return 0 lets one frame pass between the setup steps.
        yield return 0;

        //初始化Font Color by Map level
        levelColor = new Color[7];
        levelColor[0] = new Color32(223, 244, 91, 0xff);
        levelColor[0] = new Color32(15, 244, 7, 0xff);
        levelColor[1] = new Color32(0, 243, 255, 0xff);
        levelColor[3] = new Color32(243, 0, 255, 0xff);
        levelColor[2] = Color.red;
        levelColor[5] = Color.black;
        levelColor[4] = Color.gray;

        yield return 0;

        //checking where the game was before and resume it.
        if (pageType == EFreePlayPage.REGULAR)
        {
            // The regular page starts at BASIC; if a map was played before and it is found in the
            // song list, its level name is used instead, so the list reopens on that difficulty.
            m_currentLeveName = EMapLevelName.BASIC;
            if (!string.IsNullOrEmpty(CGlobalMgr.MapPlayer.get().m_mapID))
            {
                CSongList.MapData md = CSongList.songList.getMapData(CGlobalMgr.MapPlayer.get().m_mapID);

                if(md != null)
                    m_currentLeveName = md.LevelName;
            }
        }
        else if (pageType == EFreePlayPage.EXTRA)
        {
            // The extra page always starts on MEGA, whatever was played before.
            m_currentLeveName = EMapLevelName.MEGA;
        }

        SortSong(sortType, sortAscend);
        
        // resetSong, called through SortSong, may have started a preview load; waiting here means
        // the first preview is cached before listeners get FreePlayLoadEnded.
        while (loadingPreview)
        {
            yield return 0;
        }
        
        // BroadcastMessage calls FreePlayLoadEnded on every component of this GameObject and its
        // children.
        BroadcastMessage("FreePlayLoadEnded");
        
		// When a loading screen exists, setup is marked finished only in its loadEnd callback, so
		// the title button stays inactive until that callback runs.
		if ( CLoadScene.g_instance != null )
		{
			CLoadScene.g_instance.loadEnd(delegate(){
			    m_setupEnd = true;
            });
		}
		else
		{
			m_setupEnd = true;
		}
    }
    
    #region sort functions
    /// <summary>
    /// Stores the new sort settings in global state, rebuilds m_songs from the master list, orders
    /// it, moves the selection back to the stored song id, and then refreshes the list UI and the
    /// current song. Gift songs are left out unless their package is owned, and songs with no maps
    /// for the current page are left out as well.
    /// </summary>
    public void SortSong(EFreePlaySort sort, bool sortAs)
    {
        sortType = sort;
        sortAscend = sortAs;
        
        m_songs.Clear();
        
        EFreePlayPage pt = CGlobalMgr.FreePlay.get().pageType;
        
        foreach(var data in CSongList.songList.Songs)
        {
            //Gift
            if (data.Type == CSongList.SongType.GIFT && !CGlobalMgr.SaveMgr.saveData.PlayerInfo.isPackageOwned(data.Package))
            {
                continue;
            }
            
            if (pt == EFreePlayPage.REGULAR)
            {
                if (data.RegularMaps.Count > 0)
                {
                    // The clone's Maps is replaced with the page's map list, so every later Maps
                    // lookup sees only the maps for this page.
                    CSongList.SongData sd = data.Clone();
                    sd.Maps = data.RegularMaps;
                    m_songs.Add(sd);
                }
            }
            else if (pt == EFreePlayPage.EXTRA)
            {
                if (data.ExtraMaps.Count > 0)
                {
                    CSongList.SongData sd = data.Clone();
                    sd.Maps = data.ExtraMaps;
                    m_songs.Add(sd);
                }
            }
        }

        switch (sort)
        {
            // DEFAULT keeps the master list order and simply reverses it for descending.
            case EFreePlaySort.DEFAULT:
                if (!sortAscend)
                {
                    m_songs.Reverse();
                }
                break;
            case EFreePlaySort.BPM:
                if (sortAscend)
                {
                    m_songs.Sort(delegate(CSongList.SongData a, CSongList.SongData b)
                    {
                        // Index is added as a small fraction to break ties. Example: two 120 BPM
                        // songs with Index 3 and 5 compare as 120.003 and 120.005, so the lower
                        // Index comes first.
                        return (a.BPM + 0.001f * a.Index).CompareTo(b.BPM + 0.001f * b.Index);
                    });
                }
                else
                {
                    // The delegate's parameters are named in swapped order, so the same comparison
                    // body gives the reverse order; the GENRE, LEVEL, SCORE and MISS descending
                    // branches use the same trick.
                    m_songs.Sort(delegate(CSongList.SongData b, CSongList.SongData a)
                    {
                        return (a.BPM + 0.001f * a.Index).CompareTo(b.BPM + 0.001f * b.Index);
                    });
                }
                break;
            case EFreePlaySort.TITLE:
                if (sortAscend)
                {
                     m_songs.Sort(delegate(CSongList.SongData a, CSongList.SongData b)
                    {
                        // Uses string.CompareTo, which compares by the current culture; there is
                        // no tie-break, and List.Sort is not stable, so songs with equal names may
                        // come out in any order.
                        return a.Name.CompareTo(b.Name);
                    });
                }
                else
                {
                     m_songs.Sort(delegate(CSongList.SongData a, CSongList.SongData b)
                    {
                        return b.Name.CompareTo(a.Name);
                    }); 
                    
                }
                break;
            case EFreePlaySort.GENRE:
                if (sortAscend)
                {
                     m_songs.Sort(delegate(CSongList.SongData a, CSongList.SongData b)
                    {
                        // Orders by genre index first, then by the song's Index within one genre.
                        int sortVal = a.GenreIndex.CompareTo(b.GenreIndex);
                        if (sortVal == 0)
                        {
                            return a.Index.CompareTo(b.Index);
                        }
                        return sortVal;
                    });
                }
                else
                {
                     m_songs.Sort(delegate(CSongList.SongData b, CSongList.SongData a)
                    {
                        int sortVal = a.GenreIndex.CompareTo(b.GenreIndex);
                        if (sortVal == 0)
                        {
                            return a.Index.CompareTo(b.Index);
                        }
                        return sortVal;
                    });
                }
                break;
            case EFreePlaySort.LEVEL:
                if (sortAscend)
                {
                     m_songs.Sort(delegate(CSongList.SongData a, CSongList.SongData b)
                    {
                        // A song with no map at m_currentLeveName gets level 100 here and 0 in the
                        // descending branch; for levels between 1 and 99 this puts such songs last
                        // in both directions.
                        int z = 100;
                        int y = 100;
                        
                        var aa = a.GetMapByLevelName(m_currentLeveName);
                            if (aa != null)
                            {
                                z = aa.level;
                            }
                        var bb = b.GetMapByLevelName(m_currentLeveName);
                            if (bb != null)
                            {
                                y = bb.level;
                            }
                        
                        int sortVal = z.CompareTo(y);
                        if (sortVal == 0)
                        {
                            return a.Index.CompareTo(b.Index);
                        }
                        return sortVal;
                    });
                   
                }
                else
                {
                     m_songs.Sort(delegate(CSongList.SongData b, CSongList.SongData a)
                    {
                        int z = 0;
                        int y = 0;
                        
                        var aa = a.GetMapByLevelName(m_currentLeveName);
                            if (aa != null)
                            {
                                z = aa.level;
                            }
                        var bb = b.GetMapByLevelName(m_currentLeveName);
                            if (bb != null)
                            {
                                y = bb.level;
                            }
                        
                        int sortVal = z.CompareTo(y);
                        if (sortVal == 0)
                        {
                            return a.Index.CompareTo(b.Index);
                        }
                        return sortVal;
                    });
                   
                }
                break;
            case EFreePlaySort.SCORE:
                // High scores are read from save data by map id. A score of 0 counts as never
                // played and gets 10000000 when ascending and -1 when descending, so unplayed maps
                // end up last both ways.
                var mapsSave = CGlobalMgr.SaveMgr.saveData.Maps;

                if (sortAscend)
                {
                     m_songs.Sort(delegate(CSongList.SongData a, CSongList.SongData b)
                    {
                        int z = 10000000;
                        int y = 10000000;
                        
                        var aa = a.GetMapByLevelName(m_currentLeveName);
                            if (aa != null)
                            {
                                var score = mapsSave[aa.id].HighScore;
                                if (score != 0)
                                    z = score;
                            }
                        var bb = b.GetMapByLevelName(m_currentLeveName);
                            if (bb != null)
                            {
                                var score = mapsSave[bb.id].HighScore;
                                if (score != 0)
                                    y = score;
                            }
                        
                        int sortVal = z.CompareTo(y);
                        if (sortVal == 0)
                        {
                            return a.Index.CompareTo(b.Index);
                        }
                        return sortVal;
                    });
                   
                }
                else
                {
                     m_songs.Sort(delegate(CSongList.SongData b, CSongList.SongData a)
                    {
                        int z = -1;
                        int y = -1;
                        
                        var aa = a.GetMapByLevelName(m_currentLeveName);
                            if (aa != null)
                            {
                                var score = mapsSave[aa.id].HighScore;
                                if (score != 0)
                                    z = score;
                            }
                        var bb = b.GetMapByLevelName(m_currentLeveName);
                            if (bb != null)
                            {
                                var score = mapsSave[bb.id].HighScore;
                                if (score != 0)
                                    y = score;
                            }
                        
                        int sortVal = z.CompareTo(y);
                        if (sortVal == 0)
                        {
                            return a.Index.CompareTo(b.Index);
                        }
                        return sortVal;
                    });
                   
                }
                break;
            case EFreePlaySort.MISS:
                // The miss count is used only when the map's high score is not 0. Example,
                // ascending: a played map with 3 misses compares 3 against 10000000 for an
                // unplayed map, so the played one comes first.
                var mapsSavemiss = CGlobalMgr.SaveMgr.saveData.Maps;

                if (sortAscend)
                {
                     m_songs.Sort(delegate(CSongList.SongData a, CSongList.SongData b)
                    {
                        int z = 10000000;
                        int y = 10000000;
                        
                        var aa = a.GetMapByLevelName(m_currentLeveName);
                            if (aa != null)
                            {
                                var miss = mapsSavemiss[aa.id];
                                if (miss.HighScore != 0)
                                    z = miss.Miss;
                            }
                        var bb = b.GetMapByLevelName(m_currentLeveName);
                            if (bb != null)
                            {
                                var miss = mapsSavemiss[bb.id];
                                if (miss.HighScore != 0)
                                    y = miss.Miss;
                            }
                        
                        int sortVal = z.CompareTo(y);
                        if (sortVal == 0)
                        {
                            return a.Index.CompareTo(b.Index);
                        }
                        return sortVal;
                    });
                   
                }
                else
                {
                     m_songs.Sort(delegate(CSongList.SongData b, CSongList.SongData a)
                    {
                        int z = -1;
                        int y = -1;
                        
                        var aa = a.GetMapByLevelName(m_currentLeveName);
                            if (aa != null)
                            {
                                var miss = mapsSavemiss[aa.id];
                                if (miss.HighScore != 0)
                                    z = miss.Miss;
                            }
                        var bb = b.GetMapByLevelName(m_currentLeveName);
                            if (bb != null)
                            {
                                var miss = mapsSavemiss[bb.id];
                                if (miss.HighScore != 0)
                                    y = miss.Miss;
                            }
                        
                        int sortVal = z.CompareTo(y);
                        if (sortVal == 0)
                        {
                            return a.Index.CompareTo(b.Index);
                        }
                        return sortVal;
                    });
                   
                }
                break;            
        }
        
        //make it point to the same song after sorting
        if (!string.IsNullOrEmpty(CGlobalMgr.FreePlay.get().songID))
        {
            // Finds the new index of the previously selected song; if it is no longer in the list,
            // the old index is kept and resetSong clamps it.
            for (int i = 0; i < m_songs.Count; i++)
            {
                if (m_songs[i].id == CGlobalMgr.FreePlay.get().songID)
                {
                    m_songCounter = i;
                    break;
                }
            }
        }
        // The list UI is rebuilt from the new m_songs before resetSong refreshes the covers and
        // the song bar.
        _ref.m_songList.setUp();
        resetSong();
        #endregion  //sort functions            
    }
    
    /// <summary>
    /// m_setupEnd is cleared before load starts so that the title button does nothing until loading
    /// has finished.
    /// </summary>
    void Awake()
    {
        m_setupEnd = false;

        StartCoroutine(load());
        
        _ref.m_toTitle.onPressedEvent += delegate()
        {
			// Acts only after setup is done and while no other action is blocking; it then sets
			// the block so repeated presses start the exit only once.
			if (CSingleton<CFreePlaySceneMgr>.Instance.m_setupEnd && (!CSingleton<CFreePlaySceneMgr>.Instance.m_actionBlock))
			{
				CSingleton<CFreePlaySceneMgr>.Instance.m_actionBlock = true;
				
				// Hands this GameObject and the exitSave coroutine to the start-up loader.
				CGlobalMgr.StartUp.load(gameObject, exitSave, null);
			}
        };
    }
    
    /// <summary>
    /// Saves the game data, then waits one frame.
    /// </summary>
    IEnumerator exitSave()
    {
        CGlobalMgr.SaveMgr.Save();
        yield return 0;
    }
    
    void OnMouseDown()
	{
		if (m_setupEnd == false) 
		{
			return; 				
		}
	}

    #region snock
    /// <summary>
    /// Refreshes everything for the current indices without a selection sound: it clamps the song
    /// index, picks the level, stores the song id, updates the covers, the song bar and the
    /// overlay, and switches the preview audio. SortSong calls it after every rebuild.
    /// </summary>
    void resetSong()
    {
        m_songCounter = Mathf.Clamp(m_songCounter, 0, m_songs.Count - 1);

        //clamp level counter without changing it
        if (m_songs[m_songCounter].Maps.Count <= m_levelCounter)
        {
            // Resets the level index when the song has fewer maps than the index allows, so
            // m_currentMap stays in range when no map matches the current level name.
            m_levelCounter = 0;
        }

        //set level to correct level
        for (int i = 0; i < m_songs[m_songCounter].Maps.Count; i++)
        {
            // Moves to the map with the current difficulty when the song has one. Example: with
            // maps BASIC and ADVANCED and m_currentLeveName set to ADVANCED, the level index
            // becomes 1; otherwise it stays as it is.
            if (m_songs[m_songCounter].Maps[i].LevelName == m_currentLeveName)
            {
                m_levelCounter = i;
                break;
            }
        }
        
        // Recording the song id lets the next SortSong call select this song again after the order
        // changes.
        CGlobalMgr.FreePlay.get().songID = m_currentSong.id;
       
        //setting cover
        if (m_songCounter - 1 >= 0)
        {
            // Neighbour covers are set only when a neighbour exists; at either end of the list,
            // that cover slot is left as it was.
            setCoverIconInternal(false, _ref.m_coverUp, m_songs[m_songCounter - 1]);
        }
        if (m_songCounter + 1 <= m_songs.Count - 1)
        {
            setCoverIconInternal(false, _ref.m_coverLow, m_songs[m_songCounter + 1]);
        }

        // Passes false here, while setSong passes true for the same call.
        _ref.m_songBar.setSongInfo(m_currentSong, false);

        if (m_currentMap != null)
            _ref.m_songBar.setLevel(m_currentMap);

        setCoverIconInternal(true, _ref.m_cover, m_currentSong);

        //sound
        if (GetComponent<AudioSource>().clip != m_currentAudio)
        {
            // Reading m_currentAudio can start a preview load and return null on a miss; the
            // source is reassigned and played only when the clip differs from the one already set.
            GetComponent<AudioSource>().clip = m_currentAudio;
            GetComponent<AudioSource>().Play();
        }

        loadSongAsset();
    }
    #endregion  //snock

    /// <summary>
    /// Sets the cover art and its badge. Available songs show NONE when downloaded and DOWNLOAD
    /// otherwise; unavailable songs show their own song type. Only the centre cover changes the
    /// start overlay, which is visible only for an available, downloaded song.
    /// </summary>
    public void setCoverIconInternal(bool currentSong, CFP_Cover cover, CSongList.SongData sd)
    {
        cover.setCover(sd);
        if (CPlayerInfo.checkSongAvailable(sd))
        {
            if (currentSong)
            {
                if (CGlobalMgr.AssetBundleManagerUI.IsSongDownloaded(sd))
                {
                    _ref.m_startOverlay.gameObject.SetActive(true);
                    cover.setInfo(CSongList.SongType.NONE, sd);
                }
                else
                {
                    _ref.m_startOverlay.gameObject.SetActive(false);
                    cover.setInfo(CSongList.SongType.DOWNLOAD, sd);
                }
            }
            else
            {
                if (CGlobalMgr.AssetBundleManagerUI.IsSongDownloaded(sd))
                {
                    cover.setInfo(CSongList.SongType.NONE, sd);
                }
                else
                {
                    cover.setInfo(CSongList.SongType.DOWNLOAD, sd);
                }
            }
        }
        else
        {
            if (currentSong)
            {
                _ref.m_startOverlay.gameObject.SetActive(false);
            }
            
            cover.setInfo(sd.Type, sd);
        }
    }
	
    /// <summary>
    /// Changes the selection to a list index, for example from the song list UI. Setting the same
    /// index again does nothing, so no sound plays. Unlike resetSong it plays the selection sound
    /// and leaves the preview audio and song assets alone.
    /// </summary>
    public void setSong(int counter)
    {
		counter = Mathf.Clamp(counter, 0, m_songs.Count - 1);
		if (m_songCounter == counter)
		{
			return;
		}

        //setting maps
        if (m_songs[counter].Maps.Count <= m_levelCounter)
        {
            // Checked against the new song's map count before the song index changes, so the level
            // index is valid for that song even when no map matches the current level name.
            m_levelCounter = 0;
        }

        m_songCounter = counter;

        for (int i = 0; i < m_songs[m_songCounter].Maps.Count; i++)
        {
            if (m_songs[m_songCounter].Maps[i].LevelName == m_currentLeveName)
            {
                m_levelCounter = i;
                break;
            }
        }

        CGlobalMgr.FreePlay.get().songID = m_currentSong.id;

        //setting cover
        if (m_songCounter - 1 >= 0)
        {
            setCoverIconInternal(false, _ref.m_coverUp, m_songs[m_songCounter - 1]);
        }
        if (m_songCounter + 1 <= m_songs.Count - 1)
        {
            setCoverIconInternal(false, _ref.m_coverLow, m_songs[m_songCounter + 1]);
        }

        _ref.m_songBar.setSongInfo(m_currentSong, true);

        if (m_currentMap != null)
            _ref.m_songBar.setLevel(m_currentMap);

        CSFX_Mgr.Play(m_songSelectionSound, 1);

        setCoverIconInternal(true, _ref.m_cover, m_currentSong);
    }
    
    public void loadSongAsset()
    {
    }

    /// <summary>
    /// Moves the current song to its next map, wrapping to the first one. Example: with 3 maps and
    /// index 2, the index becomes 3, which is not below the count, so it goes back to 0. A song
    /// with only one map plays the fail sound and keeps its level.
    /// </summary>
    public void setSongLevel()
    {
        CGlobalMgr.FreePlay.get().songID = m_currentSong.id;

        //only 1 level, return
        if (m_songs[m_songCounter].Maps.Count == 1)
        {
            CSFX_Mgr.Play(m_failSound, 1);
			_ref.m_levelBtn.setSongData(m_currentSong, m_levelCounter);
            return;
        }

        CSFX_Mgr.Play(m_changeSongSound, 1);

        m_levelCounter++;

        if (m_levelCounter >= m_currentSong.Maps.Count)
            m_levelCounter = 0;

        _ref.m_levelBtn.setSongData(m_currentSong, m_levelCounter);

        if (m_currentMap != null)
        {
            _ref.m_songBar.setLevel(m_currentMap);

            // The new level name becomes the difficulty followed by later song changes and by
            // level-based sorts.
            m_currentLeveName = m_currentMap.LevelName;
        }

        #region Last Played
        var miss = CGlobalMgr.SaveMgr.saveData.Maps[m_currentMap.id];
        #endregion  //Last Played

        // For these sort types the list is rebuilt and sorted again with the current settings; the
        // stored song id keeps the same song selected.
        switch (sortType) 
        {
            case EFreePlaySort.BPM:
            case EFreePlaySort.LEVEL:
            case EFreePlaySort.SCORE:
            case EFreePlaySort.MISS:
                SortSong(sortType, sortAscend);
                break;
        }
    }
    
    /// <summary>
    /// Sends FreePlayUIClear with obj to every component of this GameObject and its children.
    /// </summary>
    public void UIClear(UnityEngine.Object obj)
    {
        BroadcastMessage("FreePlayUIClear", obj);
    }
}
