/*
 * Stores, as an asset, a serialized list pairing map ID strings with leaderboard ID strings.
 */
using System.Collections.Generic;
using UnityEngine;

public class CGooglePlayGameLeaderBoardList : CScriptableObject {
	[System.Serializable]
	public class listMapItem
	{
		[SerializeField]
		public string m_mapID = string.Empty;

		[SerializeField]
		public string m_LeaderBoardID = string.Empty;
	}

	[SerializeField]
	public List<listMapItem> m_list = new List<listMapItem>();


    public override List<Object> getSubObject()
    {
        // Returns null rather than an empty list, so callers must check before iterating.
        return null;
    }
}
