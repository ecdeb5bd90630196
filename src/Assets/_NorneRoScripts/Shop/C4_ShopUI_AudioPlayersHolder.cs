/*
 * Applies one scroll flag to every listed audio player, and asks the shared audio manager to stop
 * players and resume background music once per player still sounding.
 */
using UnityEngine;

public class C4_ShopUI_AudioPlayersHolder : MonoBehaviour {

    public C4_Shop_UI_AudioPlayer[] audioPlayers;

    public void TurnOffAddAudio()
    {
        foreach (var player in audioPlayers)
        {
            if (player.AudioSource.isPlaying)
                CSingleton<C4_Shop_UI_AudioManager>.Instance.StopAllAudioPlayerAndContinueBGM();
        }
    }

    public void SetScrollable(bool scrollable)
    {
        foreach(var player in audioPlayers)
        {
            player.scrollable = scrollable;
        }
    }
}
