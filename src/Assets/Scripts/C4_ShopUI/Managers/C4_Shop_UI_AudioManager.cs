/*
 * Coordinates the shop's audio so previews and the background track don't overlap: every
 * subscribed music player is stopped before a chosen one plays or before the background music
 * resumes. The shop background cover switches along with them. On Start the background player is
 * set to continue rather than restart and begins playing the BGM clip. When returning to the BGM,
 * if the background source is still not playing after unpausing, its volume is reset to zero and
 * faded in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// manage multiple music player, make sure other music player stop if music preview
/// Audio Source fades in if preview music not avaliable (Normal Behavior)
/// </summary>
public class C4_Shop_UI_AudioManager : CSingleton<C4_Shop_UI_AudioManager>
{

  public C4_Shop_UI_AudioPlayer backgroundAudioPlayer;

  public AudioClip BGM;


  List<C4_Shop_UI_AudioPlayer> musicPlayerList = new List<C4_Shop_UI_AudioPlayer>();

  public void SubscribeMusicPlayer(C4_Shop_UI_AudioPlayer audioPlayer)
  {
    // Duplicate subscriptions are ignored, so each player is stopped once per stop pass.
    if(!this.musicPlayerList.Contains(audioPlayer))
    {
      musicPlayerList.Add(audioPlayer);
    }
    else
    {
      Debug.Log(audioPlayer + "already in list, ignore subscribe");
    }
  }

  public void StopAllAudioPlayerAndPlay(C4_Shop_UI_AudioPlayer musicPlayer)
  {
    C4_ShopUI_BGCoverManager.Instance.SwitchTo(musicPlayer.BGCoverSpriteID);

    stopAllAudioPlayers();
    musicPlayer.SmartPlay();
  }

  public void StopAllAudioPlayerAndContinueBGM()
  {
    C4_ShopUI_BGCoverManager.Instance.SwitchBackToDefaultShopCover();

    stopAllAudioPlayers();
    this.backgroundAudioPlayer.UnPause();

    if(!this.backgroundAudioPlayer.AudioSource.isPlaying)
    {
      this.backgroundAudioPlayer.AudioSource.volume = 0f;

      this.StartCoroutine(this.fadeinAudio(this.backgroundAudioPlayer.AudioSource));
    }
  }

  void Start()
  {
    this.backgroundAudioPlayer.RestartOption = C4_Shop_UI_AudioPlayer.RestartType.Continue;
    this.backgroundAudioPlayer.AudioSource.clip = this.BGM;
    this.backgroundAudioPlayer.Play();
  }

  void stopAllAudioPlayers()
  {
    foreach(C4_Shop_UI_AudioPlayer audioPlayer in this.musicPlayerList)
    {
      audioPlayer.SmartStop();
    }
  }

  IEnumerator fadeinAudio(AudioSource audioSource)
  {
    float fadeDuration = 0.2f;

    // Volume rises by deltaTime / 0.2 each frame; at 60 fps (deltaTime about 0.0167) that is about
    // 0.083 per frame, reaching 1 in about 12 frames.
    while(audioSource.volume < 1f)
    {
      audioSource.volume += Time.deltaTime / fadeDuration;
      yield return null;
    }

    // Clamps the overshoot from the last step.
    audioSource.volume = 1f;
  }
}
