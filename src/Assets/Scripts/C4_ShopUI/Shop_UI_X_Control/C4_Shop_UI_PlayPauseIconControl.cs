/*
 * Each frame, mirrors whether the AudioSource from the sibling C4_Shop_UI_AudioPlayer is playing,
 * showing the pause icon while it plays and the play icon otherwise.
 */
using UnityEngine;

public class C4_Shop_UI_PlayPauseIconControl : MonoBehaviour 
{
  public SpriteRenderer playIcon;
  public SpriteRenderer pauseIcon;

  AudioSource audioSource;

	void Start()
  {
    this.audioSource = this.GetComponent<C4_Shop_UI_AudioPlayer>().AudioSource;
    this.UpdateIcon();
	}
	
  /// <summary>
  /// Starts false, so if audio is silent at Start the icons keep their existing state until
  /// playback first begins.
  /// </summary>
  private bool isPlaying = false;
	void Update()
  {
    this.UpdateIcon();
  }

  void UpdateIcon()
  {
    bool newIsPlaying = this.audioSource.isPlaying;
    if(this.isPlaying != newIsPlaying)
    {
      this.isPlaying = newIsPlaying;

      this.pauseIcon.enabled = this.isPlaying;
      this.playIcon.enabled  = !this.isPlaying;
    }
  }
}
