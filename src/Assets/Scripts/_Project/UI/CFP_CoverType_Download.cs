/*
 * Shows and drives the download state of a song cover. setSongData hides this object unless the
 * song type is DOWNLOAD; otherwise it picks the icon view from whether a download is already
 * running. Pressing the button asks for confirmation, then starts the download and sets the
 * downloading flag, which Update polls each frame to show progress. When progress reaches 1, the
 * cover switches to the NONE type, and if the song is the current one, the start overlay and
 * button are shown.
 */
using UnityEngine;

public class CFP_CoverType_Download : MonoBehaviour
{
    [SerializeField]
    private CFP_Cover_IconBtn btn;

    [SerializeField]
    private CFP_Cover_Icon_Download downloadIcon;

    [SerializeField]
    private CFP_Cover cover;

    private bool downloading = false;

    private CSongList.SongData songData;

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        btn.onPressed = delegate()
        {
            // Presses are ignored while a download runs, so a song gets only one confirmation box
            // and one request.
            if (!downloading)
            {
                string message = string.Format(CMultiLangMgr.getString("_mess_download_song"), songData.Name);
                CUILayer.MessageBox(message, CUI_MessageBox.MB_Type.YES_NO, delegate(CUI_MessageBox mb, CUI_MessageBox.MB_ActionType yes)
                {
                    if (yes == CUI_MessageBox.MB_ActionType.YES)
                    {
                        downloading = true;
                        downloadIcon.SetView(false, 0, false);
                        // The completion callback is empty; progress and completion are tracked by
                        // polling in Update instead.
                        CGlobalMgr.AssetBundleManagerUI.songDownload(songData, delegate(CSongList.SongData sd, bool res)
                        {
                        });
                    }
                    // The box is dismissed on any answer, not only YES.
                    mb.Dismiss();
                });
            }
        };
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        if (downloading && songData != null)
        {
            float percent = CGlobalMgr.AssetBundleManagerUI.SongDownloadProgress(songData);
            // The cast truncates, so a progress of 0.456 shows as 45.
            downloadIcon.SetView(false, (int)(100f * percent), true);

            if (percent >= 1f)
            {
                downloading = false;
                // NONE restores the full cover colour and, through setSongData, deactivates this
                // object, because the type is no longer DOWNLOAD.
                cover.setInfo(CSongList.SongType.NONE, songData);
                downloadIcon.gameObject.SetActive(false);

                if (songData.id == CSingleton<CFreePlaySceneMgr>.Instance.m_currentSong.id)
                {
                    cover.startOverlay.SetActive(true);
                    cover.startBtn.Show(false, false);
                    cover.startBtn.Show(true, true);
                }
            }
            else if (CPlayerInfo.checkPackageAvailable(songData.Package)
                && !CGlobalMgr.AssetBundleManagerUI.IsSongDownloading(songData))
            {
                // The package is available but no download is running, so the cover resets to
                // DOWNLOAD, which calls setSongData again and recomputes the downloading flag.
                cover.setInfo(CSongList.SongType.DOWNLOAD, songData);
            }
        }
    }

    /// <summary>
    /// Sets the song data.
    /// </summary>
    /// <param name="t">T.</param>
    /// <param name="data">Data.</param>
    public void setSongData(CSongList.SongType t, CSongList.SongData data)
    {
        if (t != CSongList.SongType.DOWNLOAD)
        {
            gameObject.SetActive(false);
            return;
        }
        songData = data;
        gameObject.SetActive(true);

        // A download already in progress for this song resumes the progress view instead of
        // offering the button.
        if (CGlobalMgr.AssetBundleManagerUI.IsSongDownloading(data))
        {
            downloading = true;
            float percent = CGlobalMgr.AssetBundleManagerUI.SongDownloadProgress(songData);
            downloadIcon.SetView(false, (int)(100f * percent), false);
        }
        else
        {
            downloading = false;
            downloadIcon.SetView(true, 0, true);
        }
    }
}
