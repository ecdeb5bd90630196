/*
 * Holds the song package list, fetched from CLoadPkgMgr under the key "_songPackageList" and
 * cached in a static field. The getter fetches it the first time it is read, LoadAsync fills the
 * same cache through a coroutine, and Clear empties the cache so the next read fetches again.
 * shopPackages filters packages down to those with showInShop set and caches the filtered list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class CSongPackageList : CScriptableObject
{
	public static CSongPackageList g_packageList
	{
		get
		{
			if (_packageList == null)
			{
				_packageList = CLoadPkgMgr.get<CSongPackageList>("_songPackageList");
			}
			return _packageList;
		}
	}

	public static void Clear()
	{
		_packageList = null;
	}

	public static IEnumerator LoadAsync()
	{
		var packageListLC = new CLoadPkgMgr.CLoadPkgAsynOp<CSongPackageList>();
		// The coroutine runs on the global manager and is yielded on, so obj is read only after
		// the asynchronous fetch has finished.
		yield return CGlobalMgr.get().StartCoroutine(packageListLC.getAsyn("_songPackageList"));
		_packageList = packageListLC.obj;
	}

	public List<CSongPackageData> shopPackages
	{
		get
		{
			// The list is rebuilt when it is empty as well as when it is null. If no package has
			// showInShop set, every read scans packages again. Once the list is non-empty, later
			// changes to packages are not picked up.
			if (_shopPackages == null || _shopPackages.Count == 0)
			{
				_shopPackages = new List<CSongPackageData>();
				for (int k = 0; k < packages.Count; k++)
				{
					if (packages[k].showInShop)
					{
						_shopPackages.Add(packages[k]);
					}
				}
			}
			return _shopPackages;
		}
	}

	[System.Serializable]
	public class songDataSingle
	{
		public string id;
		public Sprite icon;
	}
	[System.Serializable]
	public class CSongPackageData
	{
		public string packageID;
		public string packageName;
		public string packageSKU;
		public int packageSet;
		public int packageMask;
		public bool showInShop;
		public Sprite PackageSprite;
		public Sprite FPLockPackageSprite;
		public string[] songIDs = new string[4];
		public CSongPackageList.songDataSingle[] Songs;
	}

	public List<CSongPackageData> packages = new List<CSongPackageData>();
	private static CSongPackageList _packageList;

	public override List<Object> getSubObject()
	{
		return new List<Object>();
	}

	private List<CSongPackageData> _shopPackages;
};
