/*
 * Static helpers turn a score into a grade, copy a package's details out of the global package
 * list by its ID, and choose a rank limit from the player's saved version flag.
 */
using UnityEngine;

public class CGameSetting : MonoBehaviour
{
	public class SongPackageInfo
	{
		public int packageSet;
		public int packageMask;
		public string sku;
		public string packageName;

		public SongPackageInfo(int packNum, int mask, string sk, string name)
		{
			packageSet = packNum;
			packageMask = mask;
			sku = sk;
			packageName = name;
		}
	}

	public static readonly SongPackageInfo DefaultPack = null;

	public static EGameGrade getGrade(int score)
	{
		// Thresholds are tested from the top down, and only the top tier uses >=, so a score of
		// exactly 980000 fails > 980000 and lands on X rather than Y.
		if(score >= 1000000)
			return EGameGrade.O;
		else if(score > 980000)
			return EGameGrade.Y;
		else if(score > 950000)
			return EGameGrade.X;
		else if(score > 900000)
			return EGameGrade.S;
		else if(score > 800000)
			return EGameGrade.A;
		else if(score > 700000)
			return EGameGrade.B;
		else if(score > 600000)
			return EGameGrade.C;
		else if(score > 500000)
			return EGameGrade.D;
		else if(score > 400000)
			return EGameGrade.E;
		else
			return EGameGrade.F;
	}

	public static SongPackageInfo getPackageMap(string packageId)
	{
		// Returns null when the list isn't loaded or no ID matches; otherwise the first match wins
		// and each call builds a new info object.
		if(CSongPackageList.g_packageList == null)	return null;

		for(int i = 0 ; i < CSongPackageList.g_packageList.packages.Count ; i ++)
		{
			if(CSongPackageList.g_packageList.packages[i].packageID == packageId)
			{
				CSongPackageList.CSongPackageData p = CSongPackageList.g_packageList.packages[i];
				
				return new SongPackageInfo(p.packageSet, p.packageMask, p.packageSKU, p.packageName);
			}
		}

		return null;
	}

	public static int getRankLimit()
	{
		if(CGlobalMgr.SaveMgr.saveData.PlayerInfo.FullVersion == CGlobalMgr.SaveMgr.saveData.PlayerInfo.FULL)
		{
			return 200;
		}
		else
		{
			return 30;
		}
	}
}
