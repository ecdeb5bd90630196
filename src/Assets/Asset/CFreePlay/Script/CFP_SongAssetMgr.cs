/*
 * Loads song cover sprites asynchronously through CLoadPkgMgr, keeps them in a most-recently-used
 * cache and passes each result to the requesting CFP_Cover. loadCover answers from the cache when
 * it can, merges duplicate requests, evicts the tail request when the queue is full, then queues
 * by priority. Each load coroutine trims the cache, waits for the package load, caches the sprite,
 * calls back, leaves the queue and, after 0.1 s, starts and waits on the next idle request. Update
 * restarts the queue head every fifth frame if nothing is loading, and OnDestroy unloads cached
 * sprites not flagged nonDelete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CFP_SongAssetMgr : MonoBehaviour {

	public int cacheNumber = 5;
	public int loadRequestNumber = 5;
	public int loadRequestNumberOccupyed
	{
		get{ return loadq.Count; }
	}

	List<CoverData> spq = new List<CoverData>();
	List<LoadRequest> loadq = new List<LoadRequest>();

	public void Awake()
	{
		// graphicsMemorySize is in MB, e.g. 1024 / 7 / 2 = 73, clamped to 20; 64 MB gives 4,
		// raised to 6.
		cacheNumber = SystemInfo.graphicsMemorySize / 7 / 2;
		cacheNumber = Mathf.Clamp(cacheNumber, 6, 20);
		loadRequestNumber = Mathf.Min (cacheNumber, loadRequestNumber);
	}
	
	[HideInInspector]
	public bool loading {
		get {
			// True while any queued request holds a coroutine handle; the handle is cleared when
			// its load finishes.
			foreach(LoadRequest r in loadq)
			{
				if(r.loadingCorotine != null)
					return true;
			}

			return false;
		}
	}
	
	public void loadCover(CSongList.SongData sd, CFP_Cover bg, int pirorty)
	{
		//Check has cache
		Sprite s = getCoverFromCache (sd, false);
		if (s != null)
		{
			if(bg != null)
				bg.coverLoaded(s, sd);
			return;
		}

		//Check has same request
		for(int i=0; i<loadq.Count; i++)
		{
			if(loadq[i].songData == sd)
			{
				if(bg!=null)
					loadq[i].bg = bg;
				if(loadq[i].piror != pirorty)
				{
					loadq[i].piror = pirorty;
					// Sort uses CompareTo, so lower priority values move toward the front and 0 is
					// served first.
					loadq.Sort();
				}
				return;
			}
		}

		//Remove request.
		if (loadq.Count >= loadRequestNumber)
		{
			// When the queue is full and its tail has priority 0, a nonzero request is dropped;
			// otherwise the tail is evicted and its coroutine stopped.
			var last = loadq[loadq.Count - 1];
			if(last.piror == 0 && pirorty != 0)
				return;

			if(last.loadingCorotine!=null)
				StopCoroutine(last.loadingCorotine);
			loadq.Remove(last);
		}

		//Queue In
		if (pirorty == 0)
			loadq.Insert(0, new LoadRequest(sd, bg, null, 0));
		else
		{
			loadq.Add(new LoadRequest(sd, bg, null, pirorty));
			loadq.Sort();
		}

		if(!loading && loadq.Count>0)
			loadq[0].loadingCorotine = StartCoroutine(loadCorotine(loadq[0]));
	}
	IEnumerator loadCorotine(LoadRequest loadRequest)
	{
		//Clear Cache..
		if(spq.Count >= cacheNumber)
		{
			// Indices 0 to 2, the three most recently used covers, are never evicted, nor is any
			// cover still queued; every other entry beyond them is unloaded in one pass.
			for(int i=spq.Count-1; i>2; i--)
			{
				bool existInLoadQ = false;
				for(int lq=0; lq<loadq.Count; lq++)
				{
					if(loadq[lq].songData.Cover.id == spq[i].sd.Cover.id)
					{
						existInLoadQ = true;
						break;
					}
				}


				//Do not remove existed;
				if(existInLoadQ) 
				{
					continue;
				}

				Sprite spd = spq[i].sp;
				spq.RemoveAt(i);
				
				if (spd != null)
				{
					// The texture is fetched before the sprite is unloaded so that both can be
					// released.
					Texture t = spd.texture;
					Resources.UnloadAsset(spd);
					spd = null;

					Resources.UnloadAsset(t);
					t = null;
				}
			}
		}


		//Loading..
		CLoadPkgMgr.CLoadPkgAsynOp<Sprite> lpk = new CLoadPkgMgr.CLoadPkgAsynOp<Sprite>();
		yield return StartCoroutine(lpk.getAsyn(loadRequest.songData.Cover.id));

		// A request evicted by loadCover while its load was pending is dropped here, uncached and
		// with no callback.
		if (!loadq.Contains(loadRequest))
		{
			yield break;
		}

		if (lpk.obj != null)
		{
			//Loaded.
			Sprite sp = lpk.obj;

			//To Cache.
			spq.Insert(0, new CoverData(loadRequest.songData, sp));
			
			//Callback
			if(loadRequest.bg != null)
				loadRequest.bg.coverLoaded(sp, loadRequest.songData);
		}

		loadRequest.loadingCorotine = null;
		loadq.Remove(loadRequest);

		yield return new WaitForSeconds (0.1f);
		//Load next..
		for(int i=0; i<loadq.Count; i++)
		{
			if(loadq[i].loadingCorotine == null)
			{
				// Chains the next idle request and waits for it, so the chain continues until no
				// idle request is left.
				loadq[i].loadingCorotine = StartCoroutine(loadCorotine(loadq[i]));
				yield return loadq[i].loadingCorotine;
				break;
			}
		}
	}

	class LoadRequest : System.IEquatable<LoadRequest>, System.IComparable<LoadRequest>
	{
		public CSongList.SongData songData;
		public CFP_Cover bg;
		public Coroutine loadingCorotine;
		public int piror;

		public LoadRequest(CSongList.SongData sd,  CFP_Cover b, Coroutine co, int p)
		{
			songData = sd;
			bg = b;
			loadingCorotine = co;
			piror = p;
		}
		
		/// <summary>
		/// Reference equality, so Contains and Remove on loadq match only this exact request
		/// object.
		/// </summary>
		public bool Equals(LoadRequest obj)
		{
			return (this == obj);
		}
		public int CompareTo(LoadRequest obj)
		{
			return (piror - obj.piror);
		}
	}
	class CoverData
	{
		public CSongList.SongData sd;
		public Sprite sp;
		/// <summary>
		/// Set through getCoverFromCache with setNoDelete; OnDestroy skips unloading such entries.
		/// </summary>
		public bool nonDelete;
		public CoverData(CSongList.SongData sd, Sprite sp)
		{
			this.sd = sd;
			this.sp = sp;
			this.nonDelete = false;
		}
	}


	public void Update()
	{
		// Every fifth frame, starts the queue head if no chain is running.
		if (Time.frameCount % 5 == 0)
		{
			if (!loading 
			    &&	loadq.Count > 0)
			{
				loadq[0].loadingCorotine = StartCoroutine(loadCorotine(loadq[0]));
			}
		}
	}

	public Sprite getCoverFromCache(CSongList.SongData sd, bool setNoDelete)
	{
		for (int i = 0; i < spq.Count; i++)
		{
			// A hit is moved to the front, so eviction from the tail removes the least recently
			// used covers; a miss returns null.
			if (spq[i].sd.Cover.id == sd.Cover.id)
			{
				if (setNoDelete)
				{
					spq[i].nonDelete = true;
				}

				CoverData swap = spq[i];
				spq.RemoveAt(i);
				spq.Insert(0, swap);

				return swap.sp;
			}
		}

		return null;
	}
	public void OnDestroy()
	{
	    for (int i = 0; i < spq.Count; i++)
	    {
	        if (spq[i].sp != null && !spq[i].nonDelete)
	        {
	            Texture t = spq[i].sp.texture;
                Resources.UnloadAsset(spq[i].sp);
	            spq[i].sp = null;
                Resources.UnloadAsset(t);
	        }
	    }
	    spq.Clear();
	}
}
