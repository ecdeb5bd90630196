/*
 * Builds and animates a diagonal, scrollable list of song selectors for free play. Songs and the
 * current index come from the free-play scene manager singleton. setUp sizes and lays out one
 * selector per song, setSongNumber places and fades a window of them around a fractional scroll
 * position, and setVisible switches the list on or off. Showing and hiding share timer: Update
 * eases the background while it is below 0.4, and the coroutines ripple selectors in from, or out
 * toward, the current song.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CFP_SongList : MonoBehaviour
{
	public Transform m_list;

    public CFP_UIAnimation fpui;
	public CFP_StartBtn_Anim m_playBtn;
	public Transform m_listBackgroundTrs;
	public SpriteRenderer m_listBackground;
	public SpriteRenderer m_listValueBackground;
	public GameObject m_songSelectorPrefab;
	public TextMesh TestTextMesh;
	/// <summary>
	/// Set only by setVisible; setSongNumber does nothing while it is false.
	/// </summary>
	private bool shown;
	private float timer;
	public List<CFP_SongListSelector> m_selector = new List<CFP_SongListSelector>();
	private float heightOffset = -96f;
	private float widthOffset = -22.93727f;

	public bool m_shown
	{
		get
		{
			return this.shown;
		}
	}

	public void setUp()
	{
		// Selectors are pooled: prefabs are instantiated or surplus ones destroyed so the list
		// holds exactly one per song.
		CSongList.SongData[] songs = CSingleton<CFreePlaySceneMgr>.Instance.m_songs.ToArray();
		if (this.m_selector.Count < songs.Length)
		{
			for (int i = this.m_selector.Count; i < songs.Length; i++)
			{
				GameObject selectorObject = UnityEngine.Object.Instantiate<GameObject>(this.m_songSelectorPrefab);
				this.m_selector.Add(selectorObject.GetComponent<CFP_SongListSelector>());
			}
		}
		else if (this.m_selector.Count > songs.Length)
		{
			for (int i = songs.Length; i < this.m_selector.Count; i++)
			{
				UnityEngine.Object.Destroy(this.m_selector[i].gameObject);
			}
			this.m_selector.RemoveRange(songs.Length, this.m_selector.Count - songs.Length);
		}
		// TestTextMesh is enabled only while names are measured.
		this.TestTextMesh.gameObject.SetActive(true);
		for (int j = 0; j < songs.Length; j++)
		{
			GameObject selectorObject = this.m_selector[j].gameObject;
			selectorObject.transform.parent = this.m_list;
			selectorObject.transform.localPosition = new Vector3(this.widthOffset * j, this.heightOffset * j, 0f);
			string name = songs[j].Name;
			this.TestTextMesh.text = name;
			// Names whose half-width exceeds 280 units are squeezed horizontally; an extent of 350
			// gives 280/350 = 0.8, and narrower names keep scale 1.
			float widthScale = Mathf.Clamp01(280f / this.TestTextMesh.GetComponent<Renderer>().bounds.extents.x);
			this.m_selector[j].m_text.text = name;
			this.m_selector[j].m_text.transform.localScale = new Vector3(widthScale, 1f, 1f);
			this.m_selector[j].SetUp(songs[j]);
		}
		// Has an effect only if the list is already shown.
		this.setSongNumber(0, 0f);
		this.TestTextMesh.gameObject.SetActive(false);
	}

	/// <summary>
	/// index is the selected song and offset a fractional scroll amount; only songs index-3 through
	/// index+7 stay active.
	/// </summary>
	public void setSongNumber(int index, float offset)
	{
		if (!this.shown)
		{
			return;
		}
		List<CSongList.SongData> songs = CSingleton<CFreePlaySceneMgr>.Instance.m_songs;
		for (int i = 0; i < songs.Count; i++)
		{
			if (i >= index + 8 || i <= index - 4)
			{
				this.m_selector[i].gameObject.SetActive(false);
			}
			else
			{
				this.m_selector[i].gameObject.SetActive(true);
				float alpha = 0.5f;
				if (i == index)
				{
					alpha = 1f;
				}
				// The two songs nearest each edge fade further: with offset 0, index-2 and index+6
				// get 0.25*2 = 0.5, and index-3 and index+7 get 0.25.
				if (i - offset <= index - 2f)
				{
					alpha = 0.25f * Mathf.Abs(index - 4f - (i - offset));
				}
				if (i - offset >= index + 6f)
				{
					alpha = 0.25f * Mathf.Abs(index + 8f - (i - offset));
				}
				float extends = 4.8f;
				// Neighbours within one place widen from 4.8 up to 7.0 as index - i + offset
				// approaches 0.
				if (i <= index + 1 && i >= index - 1)
				{
					extends = 4.8f + 2.2f * Mathf.Clamp01(1f - Mathf.Abs(index - i + offset));
				}
				// Positions are relative to the scroll point, so at offset 0 the selected song
				// sits at (-28, 0).
				this.m_selector[i].setTo(songs[i], new Vector3(-28f + this.widthOffset * (i - index - offset), this.heightOffset * (i - index - offset), 0f), extends, new Color(1f, 1f, 1f, alpha));
			}
		}
	}

	/// <summary>
	/// Acts only on a change of state, so a repeated show or hide is ignored; showValue forces the
	/// value background on, otherwise it is hidden for default and title sorting.
	/// </summary>
	public void setVisible(bool vis, bool effect, bool showValue)
	{
		if (!this.shown && vis)
		{
			if (showValue)
			{
				this.m_listValueBackground.gameObject.SetActive(true);
			}
			else
			{
				switch (CSingleton<CFreePlaySceneMgr>.Instance.sortType)
				{
				case EFreePlaySort.DEFAULT:
				case EFreePlaySort.TITLE:
					this.m_listValueBackground.gameObject.SetActive(false);
					break;
				default:
					this.m_listValueBackground.gameObject.SetActive(true);
					break;
				}
			}
			CSingleton<CFreePlaySceneMgr>.Instance.UIClear(this);
			base.gameObject.SetActive(true);
			this.shown = true;
			this.timer = 0f;
			base.StopCoroutine("listFadeOut");
			if (effect)
			{
				int songCounter = CSingleton<CFreePlaySceneMgr>.Instance.m_songCounter;
				CSongList.SongData[] songs = CSingleton<CFreePlaySceneMgr>.Instance.m_songs.ToArray();
				for (int i = 0; i < songCounter && i < songs.Length; i++)
				{
					// With the effect, every selector first snaps 50 units along x and fully
					// transparent, and listFadeIn brings them back.
					this.m_selector[i].fadeInnerTo(new Vector3(50f, 0f, 0f), new Color(0f, 0f, 0f, 0f), 0f);
				}
				for (int j = songCounter; j < songs.Length; j++)
				{
					this.m_selector[j].fadeInnerTo(new Vector3(50f, 0f, 0f), new Color(0f, 0f, 0f, 0f), 0f);
				}
				this.m_selector[songCounter].fadeInnerTo(new Vector3(50f, 0f, 0f), new Color(0f, 0f, 0f, 0f), 0f);
				base.StartCoroutine("listFadeIn");
			}
			else
			{
				CSongList.SongData[] songs = CSingleton<CFreePlaySceneMgr>.Instance.m_songs.ToArray();
				for (int k = 0; k < songs.Length; k++)
				{
					this.m_selector[k].fadeInnerTo(Vector3.zero, Color.white, 0f);
				}
			}
		}
		else if (this.shown && !vis)
		{
			if (showValue)
			{
				this.m_listValueBackground.gameObject.SetActive(true);
			}
			else
			{
				switch (CSingleton<CFreePlaySceneMgr>.Instance.sortType)
				{
				case EFreePlaySort.DEFAULT:
				case EFreePlaySort.TITLE:
					this.m_listValueBackground.gameObject.SetActive(false);
					break;
				default:
					this.m_listValueBackground.gameObject.SetActive(true);
					break;
				}
			}
			base.StopCoroutine("listFadeIn");
			if (effect)
			{
				// A timer of 0.4 holds Update's slide-out until listFadeOut resets it to 0.
				this.timer = 0.4f;
				base.StartCoroutine("listFadeOut");
			}
			else
			{
				base.gameObject.SetActive(false);
			}
			this.shown = false;
		}
	}

	private void Update()
	{
		if (this.shown)
		{
			if (this.timer < 0.4f)
			{
				this.timer += Time.deltaTime;
				float t = Mathf.Clamp01(this.timer / 0.4f);
				// Quadratic ease-out: at 0.2 seconds, t = 0.5 becomes 1 - 0.25 = 0.75.
				t = 1f - (1f - t) * (1f - t);
				this.m_listBackgroundTrs.localPosition = Vector3.Lerp(new Vector3(84.3f, -88f, 0f), Vector3.zero, t);
				this.m_listBackground.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), Color.white, t);
				this.m_listValueBackground.color = this.m_listBackground.color;
			    // While the list slides in, the other free-play UI and the play button are hidden
			    // every frame, and the button is disabled once its timer reaches its length.
			    this.fpui.Hide(2f,false);
				this.m_playBtn.Show(false, true);
				if (this.m_playBtn.timer == this.m_playBtn.length)
				{
					this.m_playBtn.gameObject.SetActive(false);
				}
			}
		}
		else if (this.timer < 0.4f)
		{
			this.timer += Time.deltaTime;
			float t = Mathf.Clamp01(this.timer / 0.4f);
			t = 1f - (1f - t) * (1f - t);
			this.m_listBackgroundTrs.localPosition = Vector3.Lerp(Vector3.zero, new Vector3(84.3f, -88f), t);
			this.m_listBackground.color = Color.Lerp(Color.white, new Color(1f, 1f, 1f, 0f), t);
			this.m_listValueBackground.color = this.m_listBackground.color;
		    this.fpui.Show(1f,false);
            this.m_playBtn.gameObject.SetActive(true);
			this.m_playBtn.Show(true, true);
			// The object is switched off only after the slide-out completes.
			if (this.timer >= 0.4f)
			{
				base.gameObject.SetActive(false);
			}
		}
	}

	private IEnumerator listFadeIn()
	{
		int index = CSingleton<CFreePlaySceneMgr>.Instance.m_songCounter;
		// After a short pause the selected song fades in first, then pairs at distance i on both
		// sides follow outward.
		yield return new WaitForSeconds(0.15f);
		this.m_selector[index].fadeInnerTo(Vector3.zero, Color.white, 0.2f);
		CSongList.SongData[] songs = CSingleton<CFreePlaySceneMgr>.Instance.m_songs.ToArray();
		int i = 1;
		while (i < songs.Length)
		{
			if (index + i < songs.Length || index - i >= 0)
			{
				// The stagger shrinks with distance: i = 1 waits (0.1 - 0.007) * 0.3 = 0.0279 s,
				// and from i = 15 on the value is negative, so there is no wait.
				float waitTime = 0.1f - 0.007f * i;
				waitTime *= 0.3f;
				if (waitTime > 0f)
				{
					yield return new WaitForSeconds(waitTime);
				}
			}
			if (index + i < songs.Length)
			{
				this.m_selector[index + i].fadeInnerTo(Vector3.zero, Color.white, 0.2f);
			}
			if (index - i >= 0)
			{
				this.m_selector[index - i].fadeInnerTo(Vector3.zero, Color.white, 0.2f);
			}
			i++;
		}
		yield break;
	}

	private IEnumerator listFadeOut()
	{
		int index = CSingleton<CFreePlaySceneMgr>.Instance.m_songCounter;
		CSongList.SongData[] songs = CSingleton<CFreePlaySceneMgr>.Instance.m_songs.ToArray();
		// Works from the farthest distance inward toward the selected song, passing each
		// selector's own m_timerInner as the duration.
		for (int i = songs.Length - 1; i >= 0; i--)
		{
			if (index + i < songs.Length)
			{
				this.m_selector[index + i].fadeInnerTo(new Vector3(50f, 0f, 0f), new Color(0f, 0f, 0f, 0f), this.m_selector[index + i].m_timerInner);
			}
			if (index - i >= 0)
			{
				this.m_selector[index - i].fadeInnerTo(new Vector3(50f, 0f, 0f), new Color(0f, 0f, 0f, 0f), this.m_selector[index - i].m_timerInner);
			}
			// Waits only when at least one selector of the pair still has visible text; i = 0 and
			// distances of 15 or more never wait.
			if (index + i >= songs.Length || !(this.m_selector[index + i].m_text.color.a > 0f))
			{
				if (index - i < 0)
				{
					continue;
				}
				if (!(this.m_selector[index - i].m_text.color.a > 0f))
				{
					continue;
				}
			}
			if (i < 15)
			{
				float waitTime = 0.005f * i;
				waitTime *= 0.3f;
				if (waitTime > 0f)
				{
					yield return new WaitForSeconds(waitTime);
				}
			}
		}
		this.m_selector[index].fadeInnerTo(new Vector3(50f, 0f, 0f), new Color(0f, 0f, 0f, 0f), this.m_selector[index].m_timerInner);
		yield return new WaitForSeconds(0.1f);
		// Resetting the timer to 0 starts Update's background slide-out.
		this.timer = 0f;
		yield break;
	}
}
