using UnityEngine;


public class CFP_Cover: CAnim
{
    /// <summary>
    /// The can load cover.
    /// </summary>
    public bool canLoadCover = false;

    /// <summary>
    /// The load cover proity.
    /// </summary>
    public int loadCoverProity = 0;

    /// <summary>
    /// The cover.
    /// </summary>
    public SpriteRenderer cover;

    /// <summary>
    /// The small cover.
    /// </summary>
    public SpriteRenderer smCover;

    /// <summary>
    /// The start overlay.
    /// </summary>
    public GameObject startOverlay;

    /// <summary>
    /// The type free.
    /// </summary>
    public CFP_CoverType_Rank typeFree;

    /// <summary>
    /// The type shop.
    /// </summary>
    public CFP_CoverType_Shop typeShop;

    /// <summary>
    /// The type share.
    /// </summary>
    public CFP_CoverType_Share typeShare;

    /// <summary>
    /// The type download.
    /// </summary>
    public CFP_CoverType_Download typeDownload;

    /// <summary>
    /// The timer to load limit.
    /// </summary>
    private float timerToLoadLimit = 0.2f;

    /// <summary>
    /// The timer to load.
    /// </summary>
    private float timerToLoad = 0.3f;

    /// <summary>
    /// The asset mgr.
    /// </summary>
    public CFP_SongAssetMgr assetMgr;

    /// <summary>
    /// The current sd.
    /// </summary>
    private CSongList.SongData currentSD;

    /// <summary>
    /// The start btn.
    /// </summary>
    public CFP_StartBtn_Anim startBtn;

    // Use this for initialization
    private void Awake()
    {
        smCover.color = new Color(0.3f, 0.3f, 0.3f);

        if (loadCoverProity == 0)
        {
            timerToLoadLimit = 0.3f;
        }
        else
        {
            timerToLoadLimit = 0.40f;
        }
        timerToLoad = timerToLoadLimit;
    }

    private void OnEnable()
    {
        length = 0.3f;
    }
    private void Update()
    {
        AnimUpdate();

        if (timerToLoad > timerToLoadLimit)
        {
            timerToLoad = timerToLoadLimit;
            if (currentSD != null)
            {
                assetMgr.loadCover(currentSD, this, loadCoverProity);
            }
        }
        else
        {
            timerToLoad += Time.deltaTime;
        }
    }

    /// <summary>
    /// Animate this instance.
    /// </summary>
    public override void Animate()
    {
        if (inside(0,0.3f))
        {
            var color = smCover.color;
            color.a = 1 - t;
            smCover.color = color;
        }
    }

    /// <summary>
    /// Covers the loaded.
    /// </summary>
    /// <param name="sp">Sp.</param>
    /// <param name="data">Data.</param>
    public void coverLoaded(Sprite sp, CSongList.SongData data)
    {
        if (data == currentSD)
        {
            cover.sprite = sp;
            animateSpeed = 1;
        }
    }

    /// <summary>
    /// Sets the cover.
    /// </summary>
    /// <param name="data">Data.</param>
    public void setCover (CSongList.SongData data)
    {
        currentSD = data;
        Sprite sp = assetMgr.getCoverFromCache(data, false);
		
        if (sp != null)
        {
            cover.sprite = sp;
            smCover.sprite = null;
        }
        else
        {
            smCover.sprite = data.Asset.m_cover;
            smCover.color = new Color(0.4f, 0.4f, 0.4f);
            timer = 0;
            animateSpeed = -1;

            timerToLoad = 0;
        }
    }

    /// <summary>
    /// Sets the info.
    /// </summary>
    /// <param name="t">T.</param>
    /// <param name="data">Data.</param>
    public void setInfo(CSongList.SongType t, CSongList.SongData data)
    {
        currentSD = data;
        typeDownload.setSongData(t, data);
        typeFree.setSongData(t, data);
        typeShop.setSongData(t, data);
        typeShare.setSongData(t, data);

        if (t == CSongList.SongType.NONE)
        {
            cover.color = new Color(1, 1, 1);
        }
        else if (t == CSongList.SongType.PURCHASE)
        {
            cover.color = new Color(0.3f, 0.3f, 0.3f);
        }
        else if (t == CSongList.SongType.FREE)
        {
            cover.color = new Color(0.3f, 0.3f, 0.3f);
        }
        else if (t == CSongList.SongType.SHARE_FB)
        {
            cover.color = new Color(0.3f, 0.3f, 0.3f);
        }
        else if (t == CSongList.SongType.DOWNLOAD)
        {
            cover.color = new Color(0.3f, 0.3f, 0.3f);
        }
    }
}
