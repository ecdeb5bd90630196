/*
 * Drives a free-play avatar that the player can tap to toggle the info panel or drag and fling
 * with 2D physics. Its position is clamped to a 1920x1080 area around the origin and copied into
 * the save settings every tenth frame, and the panel's open state is saved whenever it changes.
 * setAvator loads the chosen avatar prefab asynchronously and makes three copies of it: two for
 * the player-info transforms and one as the physics avatar under this object. Start restores the
 * saved position and panel state; FreePlayLoadEnded enables the collider and applies the saved
 * avatar id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CFP_Avator : CSingleton<CFP_Avator>
{
    [SerializeField]
    CAvatorBehavior avatorBehaviour;
    [SerializeField]
    CFP_AvatorFrame frame;
    [SerializeField]
    Camera m_camera;
    public Rigidbody2D m_rigidbody;
    [SerializeField]
    Collider2D m_collider;
    [SerializeField]
    Transform PlayerInfoInfoTrs;
    GameObject PlayerInfoInfoGO;
    [SerializeField]
    Transform PlayerInfoAvatorTrs;
    GameObject PlayerInfoAvatorGO;
    [SerializeField]
    CFP_AvatorPage avatorPage;
    /// <summary>
    /// Holds at most the three latest drag speeds and is averaged on release.
    /// </summary>
    private List<Vector2> _speedBuffer = new List<Vector2>();
    private float _lastDragTime;

    private Vector3 startPos;

    bool bshowAvator = true;
    /// <summary>
    /// Starts as a value unlike any avatar id, so the first setAvator call with another id loads.
    /// </summary>
    string lastid = "asdsad";

    void Start()
    {
        // Set to true so the next call is not skipped by setGUIVisible's equality check and forces
        // the hidden state; wasOpen is read first because setGUIVisible overwrites AvatorOpen.
        _visible = true;
        bool wasOpen = CGlobalMgr.SaveMgr.saveData.Setting.AvatorOpen;
        setGUIVisible(false, false, 1);
        // Stays off until FreePlayLoadEnded.
        m_collider.enabled = false;      
        gameObject.transform.localPosition = new Vector3(CGlobalMgr.SaveMgr.saveData.Setting.AvatorX, CGlobalMgr.SaveMgr.saveData.Setting.AvatorY, 0);
        setGUIVisible(wasOpen, true, 1);
        startPos = transform.localPosition;
    }

    void Update()
    {
        Vector3 pos = transform.localPosition;
        pos.x = Mathf.Clamp(pos.x, -960, 960);
        pos.y = Mathf.Clamp(pos.y, -540, 540);
        if (transform.localPosition != pos)
        {
            transform.localPosition = pos;
        }
        if (Time.frameCount % 10 == 0)
        {
            CGlobalMgr.SaveMgr.saveData.Setting.AvatorX = pos.x;
            CGlobalMgr.SaveMgr.saveData.Setting.AvatorY = pos.y;
        }
        // Runs every frame while speed is below 1000, not only once when the avatar stops.
        if (m_rigidbody.velocity.magnitude < 1000)
        {
            avatorBehaviour.OnStop();
        }
    }

    void FreePlayLoadEnded()
    {
        m_collider.enabled = true;
        transform.localPosition = startPos;
        setAvator(CGlobalMgr.SaveMgr.saveData.PlayerInfo.AvatorID);
    }

    bool _visible = false;
    /// <summary>
    /// Returns early when the state is unchanged. Showing makes the body kinematic and sets z to
    /// -3000; hiding restores dynamic physics and z 0. The sign of speed sets the frame's fade
    /// direction.
    /// </summary>
    public void setGUIVisible(bool vis, bool fade, float speed)
    {
        if (_visible == vis)
        {
            return;
        }
        _visible = vis;
        CGlobalMgr.SaveMgr.saveData.Setting.AvatorOpen = vis;
        if (_visible)
        {
            GetComponent<Rigidbody2D>().isKinematic = true;
            Vector3 pos = transform.localPosition;
            pos.z = -3000;
            transform.localPosition = pos;
            frame.showPlayerContent(fade, speed);
        }
        else
        {
            GetComponent<Rigidbody2D>().isKinematic = false;
            Vector3 pos = transform.localPosition;
            pos.z = 0;
            transform.localPosition = pos;
            frame.showPlayerContent(fade, -speed);
        }
    }

    Vector3 _mousePos, _mouseDownPos;
    float _mouseDowntime;

    /// <summary>
    /// Stops current motion and records the press time and position used for tap detection.
    /// </summary>
    void OnMouseDown()
    {
        _mousePos = m_camera.ScreenToWorldPoint(Input.mousePosition);
        m_rigidbody.Sleep();
        _speedBuffer.Clear();
        _lastDragTime = Time.time;
        _mouseDowntime = Time.time;
        _mouseDownPos = _mousePos;
    }

    void OnMouseDrag()
    {
        Vector3 currentMouse = m_camera.ScreenToWorldPoint(Input.mousePosition);
        Vector2 delta = currentMouse - _mousePos;
        // Speed is this step's movement divided by the time since the previous drag event.
        Vector2 speed = delta / (Time.time - _lastDragTime);
        _speedBuffer.Add(speed);
        while (_speedBuffer.Count > 3)
        {
            _speedBuffer.RemoveAt(0);
        }
        transform.localPosition += currentMouse - _mousePos;
        _mousePos = currentMouse;
        _lastDragTime = Time.time;
        // After 0.2 s or 15 units from the press point the gesture counts as a drag and the panel
        // hides.
        if (Time.time - _mouseDowntime > 0.2f || Vector3.Distance(currentMouse, _mouseDownPos) > 15f)
        {
            setGUIVisible(false, true, 5);
        }
    }

    void OnMouseUp()
    {
        Vector3 currentMouse = m_camera.ScreenToWorldPoint(Input.mousePosition);
        // A release within 0.2 s and under 15 units from the press is a tap that toggles the
        // panel; anything else flings.
        if (Time.time - _mouseDowntime <= 0.2f && Vector3.Distance(currentMouse, _mouseDownPos) < 15f)
        {
            setGUIVisible(!_visible, true, 2.5f);
        }
        else
        {
            setGUIVisible(false, true, 5);
            m_rigidbody.WakeUp();
            Vector2 delta = currentMouse - _mousePos;
            Vector2 speed = delta / (Time.time - _lastDragTime);
            _speedBuffer.Add(speed);
            while (_speedBuffer.Count > 3)
            {
                _speedBuffer.RemoveAt(0);
            }
            // Averages the buffered speeds; (300,0), (600,0) and (900,0) give a velocity of
            // (600,0).
            Vector2 speedAverage = Vector2.zero;
            foreach (Vector2 bufferedSpeed in _speedBuffer)
            {
                speedAverage += bufferedSpeed;
            }
            speedAverage /= _speedBuffer.Count;
            m_rigidbody.velocity = speedAverage;
        }
        if (m_rigidbody.velocity.magnitude > 1000)
        {
            avatorBehaviour.OnMove();
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        avatorBehaviour.OnCollision();
    }

    /// <summary>
    /// The flag is kept so an avatar loaded later starts with the same active state.
    /// </summary>
    public void showAvator(bool vis)
    {
        if (avatorBehaviour != null)
            avatorBehaviour.gameObject.SetActive(vis);
        bshowAvator = vis;
    }

    /// <summary>
    /// Repeating the current id is a no-op; the page UI updates at once while the model loads.
    /// </summary>
    public void setAvator(string id)
    {
        if (lastid != id)
        {
            lastid = id;
            StartCoroutine(setAvatorCoroutine(id));
            avatorPage.setAvatorUI(id);
        }
    }

    IEnumerator setAvatorCoroutine(string id)
    {        
        string requestedId = id;
        // Grants the first listed avatar by adding a finished FREE purchase record when it is not
        // owned and no matching record exists, then saves.
        if (!CGlobalMgr.SaveMgr.saveData.PlayerInfo.isItemOwned(CAvatorList.g_avatorList.avators[0].id))
        {
            CSaveFactory2.PurchaseRecord record = CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.MakeRecord();
            record.ShopType = EShopType.FREE;
            record.ItemSku = "InitAva";
            record.ItemType = EShopItemType.ITEM;
            record.Content = CAvatorList.g_avatorList.avators[0].id;
            record.Finished = true;
            if (CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.Contain(record) == null)
            {
                Debug.Log("added d");
                CGlobalMgr.SaveMgr.saveData.PlayerInfo.PurchaseRecord.Add(record);
                CGlobalMgr.SaveMgr.Save();
            }            
        }
        CAvatorList.AvatorInfo info = CAvatorList.g_avatorList[id];
        // An unknown or unowned id falls back to the first avatar, and that id is saved.
        if (info == null || !CGlobalMgr.SaveMgr.saveData.PlayerInfo.isItemOwned(info.id))
        {
            info = CAvatorList.g_avatorList.avators[0];
            id = info.id;
        }
        CGlobalMgr.SaveMgr.saveData.PlayerInfo.AvatorID = id;
        
		CLoadPkgMgr.CLoadPkgAsynOp<GameObject> loadClass = new CLoadPkgMgr.CLoadPkgAsynOp<GameObject>();
		yield return StartCoroutine(loadClass.getAsyn(info.prefabId));

        // Results are dropped when a newer setAvator call changed lastid during the load.
        if (loadClass.obj != null && requestedId == lastid)
        {
            if (PlayerInfoAvatorGO != null)
            {
                Destroy(PlayerInfoAvatorGO);
            }
            PlayerInfoAvatorGO = GameObject.Instantiate(loadClass.obj) as GameObject;
            PlayerInfoAvatorGO.transform.parent = PlayerInfoAvatorTrs;
            PlayerInfoAvatorGO.transform.localPosition = Vector3.zero;
            PlayerInfoAvatorGO.transform.localScale = Vector3.one;

            if (PlayerInfoInfoGO != null)
            {
                Destroy(PlayerInfoInfoGO);
            }
            PlayerInfoInfoGO = GameObject.Instantiate(loadClass.obj) as GameObject;
            PlayerInfoInfoGO.transform.parent = PlayerInfoInfoTrs;
            PlayerInfoInfoGO.transform.localPosition = Vector3.zero;
            PlayerInfoInfoGO.transform.localScale = Vector3.one;

            if (avatorBehaviour != null)
            {
                Destroy(avatorBehaviour.gameObject);
                Destroy(avatorBehaviour);
            }            
            GameObject go = GameObject.Instantiate(loadClass.obj) as GameObject;            
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;            
            go.transform.localScale = Vector3.one;
            avatorBehaviour = go.GetComponent<CAvatorBehavior>();
            avatorBehaviour.avator = this;
            go.SetActive(bshowAvator);
            loadClass = null;
            // Frees assets no longer referenced once the old instances are replaced.
            yield return Resources.UnloadUnusedAssets();
        }
    }
}
