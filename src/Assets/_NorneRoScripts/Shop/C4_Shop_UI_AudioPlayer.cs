/*
 * Wraps a looping AudioSource that toggles on click; Awake creates it and Start registers it with
 * the shop audio manager. RestartOption sets how SmartPlay and SmartStop behave: Restart uses Play
 * and Stop, while Continue uses UnPause and Pause. Stop sets RestartOption to Restart and Pause
 * sets it to Continue, so the way playback last ended decides how it resumes. While scrollable is
 * set, mouse down, mouse up and hold end start or end scrolling on the shared scroll helper.
 */
using UnityEngine;

public class C4_Shop_UI_AudioPlayer : C4_ClickHoldEvent
{
    public enum RestartType { Restart, Continue }

    public RestartType RestartOption;

    public AudioSource AudioSource { get; private set; }

    public string BGCoverSpriteID;

    /// <summary>
    /// Toggle state used by onClick, kept apart from AudioSource.isPlaying; Play, Stop, Pause and
    /// UnPause each set it.
    /// </summary>
    private bool isPlaying;

    public bool scrollable = true;

    public void SmartPlay()
    {
        switch (RestartOption)
        {
            case RestartType.Restart:
                Play();
                break;
            case RestartType.Continue:
                UnPause();
                break;
            default:
                break;
        }
    }

    public void SmartStop()
    {
        switch (RestartOption)
        {
            case RestartType.Restart:
                Stop();
                break;
            case RestartType.Continue:
                Pause();
                break;
            default:
                break;
        }
    }


    public void Play()
    {
        isPlaying = true;

        // Skipping Play while the source is already sounding keeps the clip from restarting at its
        // beginning.
        if (AudioSource.isPlaying == false)
        {
            AudioSource.Play();
        }

    }

    public void Stop()
    {
        isPlaying = false;
        RestartOption = RestartType.Restart;
        AudioSource.Stop();
    }

    public void UnPause()
    {
        isPlaying = true;
        AudioSource.UnPause();
    }

    public void Pause()
    {
        isPlaying = false;
        RestartOption = RestartType.Continue;
        AudioSource.Pause();
    }

    /// <summary>
    /// AudioSource is null until this runs. With playOnAwake off, nothing sounds until a player
    /// method is called.
    /// </summary>
    void Awake()
    {
        AudioSource = gameObject.AddComponent<AudioSource>();
        AudioSource.loop = true;
        AudioSource.playOnAwake = false;
    }

    void Start()
    {
        CSingleton<C4_Shop_UI_AudioManager>.Instance.SubscribeMusicPlayer(this);
    }
    
    /// <summary>
    /// The flag flips before the manager call, so the first click requests playback through
    /// StopAllAudioPlayerAndPlay and the next asks the manager to stop all players and resume
    /// background music.
    /// </summary>
    protected override void onClick()
    {
        isPlaying = !isPlaying;
        if (isPlaying)
        {
            CSingleton<C4_Shop_UI_AudioManager>.Instance.StopAllAudioPlayerAndPlay(this);
        }
        else
        {
            CSingleton<C4_Shop_UI_AudioManager>.Instance.StopAllAudioPlayerAndContinueBGM();
        }
    }

    protected override void onHolding()
    {

    }

    protected override void onUnityMouseDown()
    {
        if (this.scrollable)
            CSingleton<C4_ShopUI_ScrollWhenBlockerHolding>.Instance.StartScroll();
    }

    protected override void onUnityMouseUp()
    {
        if (this.scrollable)
            CSingleton<C4_ShopUI_ScrollWhenBlockerHolding>.Instance.EndScroll();
    }

    protected override void onHoldEnd()
    {
        if(this.scrollable)
            CSingleton<C4_ShopUI_ScrollWhenBlockerHolding>.Instance.EndScroll();
    }
}
