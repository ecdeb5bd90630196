/*
 * Fills the info bar for the current map. It picks the difficulty sprite by indexing levelName
 * with the map's LevelName value, sets the song name sprite, and colours the mode indicators:
 * auto, mirror and accel get blueSp, while bleed and narrow get redSp.
 */
using UnityEngine;

public class CMP_PianoUnderInfo : MonoBehaviour {
	
	
	public Sprite[] levelName;
	public SpriteRenderer level;
	public SpriteRenderer songName;
	
	public SpriteRenderer auto;
	public SpriteRenderer mirror;
	public SpriteRenderer narrow;
	public SpriteRenderer bleed;
	public SpriteRenderer accel;
	
	public Sprite blueSp;
	public Sprite redSp;

	// Use this for initialization
	public void setUp () {
		
		// Returns with nothing set when there is no song list or the map's song is not found; the
		// component then stays, so setUp can be called again.
		if(CSongList.songList == null) return;

		var currentSong = CSongList.songList.getByMapID (CSingleton<CMapPlayer>.Instance.m_mapAsset.m_mapID);
		if (currentSong != null) {
			var currentMap = currentSong[ CSingleton<CMapPlayer>.Instance.m_mapAsset.m_mapID ];

			var levelindex = (int)currentMap.LevelName;
			level.sprite = levelName[levelindex];
			songName.sprite = CSongList.songList.getByMapID(CSingleton<CMapPlayer>.Instance.m_mapAsset.m_mapID).Asset.m_songNameSprite;
			if(songName.sprite != null) {
				// The song name is moved right from -920 by 0.7 of its sprite's pixel width, so a
				// 400 px sprite lands at x = -640.
				songName.gameObject.transform.localPosition = new Vector3(-920 + songName.sprite.rect.width * 0.7f, -490.1f, 0);
			}
			if(CSingleton<CMapPlayer>.Instance.m_mode.LAuto || 
					CSingleton<CMapPlayer>.Instance.m_mode.RAuto ||
					CSingleton<CMapPlayer>.Instance.m_mode.PAuto) {
				auto.sprite = blueSp;
			}
			if(CSingleton<CMapPlayer>.Instance.m_mode.Mirror) {
				mirror.sprite = blueSp;
			}
			
			if(CSingleton<CMapPlayer>.Instance.m_mode.Bleed) {
				bleed.sprite = redSp;
			}
			// Narrow is a percentage in which 100 means unchanged width, the same way the mixer's
			// setNoteList treats it.
			if(CSingleton<CMapPlayer>.Instance.m_mode.Narrow != 100) {
				narrow.sprite = redSp;
			}
			if(CSingleton<CMapPlayer>.Instance.m_mode.Accel != 0) {
				accel.sprite = blueSp;
			}

			// Only this script is destroyed and the sprites stay, so the setup takes effect once,
			// after the first successful call.
			Destroy (this);
		}


	}
}
