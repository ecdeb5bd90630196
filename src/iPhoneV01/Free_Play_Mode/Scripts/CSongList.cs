/*
 * Holds a song catalogue of genres, songs and each song's maps, which can be read from XML, inside
 * a scriptable-object asset. The catalogue is reached through a static cache. The songList
 * property loads the "_songList" entry on first use through CLoadPkgMgr.get. LoadAsync fills the
 * same cache through a coroutine, and Clear empties it so that the next access loads it again.
 * Every lookup by song id, map id, genre name or level name scans its list in order and returns
 * the first match, or null.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public enum EFreePlaySort
{
	DEFAULT,
	BPM,
	TITLE,
	GENRE,
	LEVEL,
	SCORE,
	MISS
}

public enum EFreePlayPage
{
	REGULAR,
	EXTRA,
	EVENT,
	OTHER
}


public class CSongList : CScriptableObject
{
	[System.Serializable]
    [XmlRootAttribute("SongList")]
	public class SongList
	{
		[XmlElement(ElementName = "Genre", Type = typeof (GenreData))]
		public List<GenreData> Genres = new List<GenreData>();
		[XmlElement(ElementName = "Song", Type = typeof (SongData))]
		public List<SongData> Songs = new List<SongData>();

		/// <summary>
		/// Compares names with ordinal string equality, so a genre name that differs only in case
		/// finds nothing.
		/// </summary>
		public GenreData GetGenre(string genre)
		{
			for (int i = 0; i < Genres.Count; i ++)
			{
				if (Genres[i].Name == genre)
				{
					return Genres[i];
				}
			}
			
			return null;
		}

		/// <summary>
		/// Scans the songs in order, so if two songs share an id, the earlier one in Songs wins.
		/// </summary>
		public SongData this[string id]
		{
			get
			{
				for (int i = 0; i < Songs.Count; i ++)
				{
					if (Songs[i].id == id)
					{
						return Songs[i];
					}
				}
				
				return null;
			}
		}

        /// <summary>
        /// Walks every map of every song and returns the song that owns the map id. getMapData
        /// below does the same walk but returns the map itself.
        /// </summary>
        public SongData getByMapID(string ID)
        {
            foreach (var sd in Songs)
            {
                foreach (var md in sd.Maps)
                {
                    if (md.id == ID)
                        return sd;
                }
            }
            return null;
        }

        public CSongList.MapData getMapData(string id)
        {
            foreach (var sd in Songs)
            {
                foreach(var md in sd.Maps)
                {
                    if(md.id == id)
                        return md;
                }
            }
            return null;
        }
	}
    
    /// <summary>
    /// Shared by songList, Clear and LoadAsync. A null value means nothing is loaded yet.
    /// </summary>
    private static CSongList g_list = null;
    
    [SerializeField]
	public SongList m_list = new SongList();

	public static SongList songList
	{
		get
		{
            // If the load returns null, the cache stays null, so every later access tries the load
            // again.
            if (g_list == null)
            {
                g_list = CLoadPkgMgr.get<CSongList>("_songList");
            }

            if (g_list == null)
            {
                return null;
            }

            return g_list.m_list;
        }
	}
    
    /// <summary>
    /// Only drops the cached reference. The next songList access reloads it.
    /// </summary>
    public static void Clear()
    {
        CSongList.g_list = null;
    }
    
    public static IEnumerator LoadAsync()
    {
        var songlistLC = new CLoadPkgMgr.CLoadPkgAsynOp<CSongList>();
        // Waits for the coroutine run on CGlobalMgr's host before it reads obj. The assignment
        // then replaces whatever the cache held.
        yield return CGlobalMgr.get().StartCoroutine(songlistLC.getAsyn("_songList"));
        g_list = songlistLC.obj;
    }

    /// <summary>
    /// Searches only this asset's own m_list, not the static cache.
    /// </summary>
    public SongData this[string id]
    {
        get
        {
            foreach (var sd in m_list.Songs)
            {
                if (id == sd.id)
                {
                    return sd;
                }
            }

            return null;
        }
    }
    
	[System.Serializable]
	public class SongData
	{
		[XmlAttribute("id")]
		public string id = string.Empty;
		[XmlAttribute("type")]
		public SongType Type;
		public int Index;
		public int Rank = 1;
		public string Name;
		public float BPM;
		public string Genre;
		public int GenreIndex;
		public string Author;
		public string Package;
		public AudioData PreviewAudio = new AudioData();
		public CoverData Cover = new CoverData();
		public List<MapData> RegularMaps;
		public List<MapData> ExtraMaps;
		/// <summary>
		/// The indexer and GetMapByLevelName search only Maps. RegularMaps and ExtraMaps are not
		/// read in this code.
		/// </summary>
		public List<MapData> Maps = new List<MapData>();
	    
        [XmlIgnoreAttribute]
        private CSongRef.SongRef _asset;
        [XmlIgnoreAttribute]
        public CSongRef.SongRef Asset
        {
            get
            {
                // Looks up again when the song's id no longer matches the cached reference's
                // m_songID, so a clone given a new id gets its own reference.
                if (_asset == null || _asset.m_songID != id)
                {
                    _asset = CSongRef.songRef[id];
                }

                return _asset;
            }
        }

		public MapData this[string id]
		{
			get
			{
				for (int i = 0; i < Maps.Count; i ++)
				{
					if (id == Maps[i].id)
					{
						return Maps[i];
					}
				}

				return null;
			}
		}

        public MapData GetMapByLevelName(EMapLevelName ln)
        {
            for (int i = 0; i < Maps.Count; i++)
            {
                if (Maps[i].LevelName == ln)
                {
                    return Maps[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The copy is shallow. The clone shares the Maps lists, PreviewAudio, Cover and the cached
        /// asset with the original, so changing a map through one is seen through the other.
        /// </summary>
        public SongData Clone()
        {
            return (SongData)MemberwiseClone();
        }
	}

	[System.Serializable]
	public class MapData
	{
		[XmlAttribute("id")]
		public string id = string.Empty;
        [XmlAttribute("levelName")]
        public EMapLevelName LevelName;
		[XmlAttribute("level")]
		public int level = 1;
        public int combo = 0;
	}

	[System.Serializable]
	public class CoverData
	{
		[XmlAttribute("id")]
		public string id;
	}
	
	[System.Serializable]
	public class GenreData
	{
		[XmlAttribute("name")]
		public string Name;
		[XmlAttribute("sortname")]
		public string SortingName;
		
		public int index = 0;
	}
	
	[System.Serializable]
	public class AudioData
	{
		[XmlAttribute("id")]
		public string id;
	}

	[System.Serializable]
	public enum SongType
	{
		FREE,
		PURCHASE,
		EVENT,
		SHARE_FB,
		GIFT,
		DOWNLOAD,
		NONE
	}

	#region override
	/// <summary>
	/// Returning null means this asset reports no sub-objects.
	/// </summary>
	public override List<UnityEngine.Object> getSubObject()
	{
		return null;
	}
	#endregion // override
}
