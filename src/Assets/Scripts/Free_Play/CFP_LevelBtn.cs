/*
 * Drives the level selector for a song. setSongData cycles up to three tiles, moves the level
 * number onto the front tile and sets each tile's sprite from the map levels. It also starts a
 * short click flash when the same song is set again, and Update plays that flash.
 */
using UnityEngine;

public class CFP_LevelBtn : MonoBehaviour {

    public GameObject tutorial;

    public CFP_LevelNumber levelnumber;

    public Sprite[] levelBtnSp;
    public Sprite levelBtnSpNo;

    public CFP_LevelTile[] tiles;

    public Vector3[] tilesPos;
    public float[] tilesSize;

    public SpriteRenderer clickEffect;

    /// <summary>
    /// 0.3 means idle. Update animates only while the value is below it, and setSongData resets it
    /// to 0 to play the flash.
    /// </summary>
    private float clickTimer = 0.3f;

    private string lastid = string.Empty;

    void Start () {
	
	}
	
	void Update () {
        if (clickTimer < 0.3f)
        {
            clickTimer += Time.deltaTime;

            // Ease-out curve 1-(1-x)². At clickTimer 0.15, x is 0.5 and t is 0.75, so the flash
            // has alpha 0.25 and scale 1.75.
            float t = 1 - (1 - clickTimer / 0.3f) * (1 - clickTimer / 0.3f);
            clickEffect.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0), t);
            clickEffect.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(2f, 2f, 1f), t);
        }
    }

    void OnMouseUpAsButton()
    {
        CSingleton<CFreePlaySceneMgr>.Instance.setSongLevel();
        tutorial.SetActive(false);
    }

    /// <summary>
    /// counter is the index of the map shown in front. Later tiles show the following maps with
    /// wraparound: with 3 maps and counter 2, the tiles show maps 2, 0 and 1. With zero maps no
    /// branch runs, and only lastid is updated.
    /// </summary>
    public void setSongData(CSongList.SongData sd, int counter)
    {
        if (sd.Maps.Count == 1)
        {
            // The flash plays only when the same song id is set twice in a row, not when the song
            // changes.
            if (lastid == sd.id) clickTimer = 0;
            tiles[0].tile.sprite = levelBtnSp[(int)sd.Maps[counter].LevelName];
            tiles[1].tile.sprite = levelBtnSpNo;
            tiles[2].tile.sprite = levelBtnSpNo;
        }
        else if (sd.Maps.Count == 2)
        {
            if (lastid == sd.id) clickTimer = 0;
            // swap index 0 and index 1
            var tile = tiles[0];
            // Swapping makes the back tile slide to the front position. setTarget only sets
            // targets, and each tile animates toward them in its own Update.
            tiles[0] = tiles[1];
            tiles[1] = tile;
            tiles[0].setTarget(tilesPos[0], tilesSize[0]);
            tiles[1].setTarget(tilesPos[1], tilesSize[1]);

            // move number to index 0
            levelnumber.transform.parent = tiles[0].transform;
            levelnumber.transform.localPosition = Vector3.zero;
            
            tiles[0].tile.sprite = levelBtnSp[(int)sd.Maps[counter].LevelName];
            tiles[1].tile.sprite = levelBtnSp[(int)sd.Maps[(counter + 1) % sd.Maps.Count].LevelName];
            tiles[2].tile.sprite = levelBtnSpNo;
        }
        else if (sd.Maps.Count >= 3)
        {
            if (lastid == sd.id) clickTimer = 0;
            // rotate index 0, 1 and 2
            var tile = tiles[0];
            // Rotation moves each tile one slot forward and the front tile to the back.
            tiles[0] = tiles[1];
            tiles[1] = tiles[2];
            tiles[2] = tile;
            tiles[0].setTarget(tilesPos[0], tilesSize[0]);
            tiles[1].setTarget(tilesPos[1], tilesSize[1]);
            tiles[2].setTarget(tilesPos[2], tilesSize[2]);

            // move number to index 0
            levelnumber.transform.parent = tiles[0].transform;
            levelnumber.transform.localPosition = Vector3.zero;

            tiles[0].tile.sprite = levelBtnSp[(int)sd.Maps[counter].LevelName];
            tiles[1].tile.sprite = levelBtnSp[(int)sd.Maps[(counter + 1) % sd.Maps.Count].LevelName];
            tiles[2].tile.sprite = levelBtnSp[(int)sd.Maps[(counter + 2) % sd.Maps.Count].LevelName];
        }
        lastid = sd.id;
    }
}
