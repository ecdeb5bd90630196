/*
 * Start button for the selected map. On click it fades out the sound, saves, waits 0.1 seconds,
 * plays the go-to-play sound, then loads the scene manager's current map with the saved mod for
 * the current page type.
 */
using System.Collections;
using UnityEngine;

public class CFP_SOStartBtn : MonoBehaviour
{
	public AudioClip m_sound_gotoplay;
	public CSoundCrossFade m_fade;
	private bool block;

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnMouseDown()
	{
	}

	private void OnMouseUp()
	{
	}

	private IEnumerator OnMouseUpAsButton()
	{
		if (!this.block)
		{
			// block is set before the yield and is never cleared, so every click after the first
			// does nothing.
			this.block = true;
			this.m_fade.stop(0.1f);
			CGlobalMgr.SaveMgr.Save();
			yield return new WaitForSeconds(0.1f);
			CSFX_Mgr.Play(this.m_sound_gotoplay, 1f);
			string mapID = CSingleton<CFreePlaySceneMgr>.Instance.m_currentMap.id;
			CGlobalMgr.MapPlayer.load(mapID, CSingleton<CFreePlaySceneMgr>.InstanceGameObject, null, null, CGlobalMgr.SaveMgr.saveData.GetMod(CSingleton<CFreePlaySceneMgr>.Instance.pageType));
		}
		yield break;
	}
}
