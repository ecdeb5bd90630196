/*
 * A level tile that eases toward a target position and size set by setTarget. Whenever the size
 * changes, its four border lines are resized to fit.
 */
using UnityEngine;

public class CFP_LevelTile : MonoBehaviour {

    public SpriteRenderer tile;

    [SerializeField]
    private SpriteRenderer lineLT;
    [SerializeField]
    private SpriteRenderer lineRT;
    [SerializeField]
    private SpriteRenderer lineLB;
    [SerializeField]
    private SpriteRenderer lineRB;

    public CSpriteColorAssignation color;

    public float startSize;

    /// <summary>
    /// pos1 and size1 are targets. size0 is the current size, moved toward size1 each frame.
    /// </summary>
    private Vector3 pos1;
    private float size0;
    private float size1;

    /// <summary>
    /// Starting at an impossible size forces the first Update to apply the size.
    /// </summary>
    private float lastSize = -10f;

	void Start () {
        setSize(startSize);
        // The starting local position becomes the initial target, so the tile stays put until
        // setTarget is called.
        pos1 = transform.localPosition;
        size0 = startSize;
        size1 = startSize;
    }
	
	void Update () {
        transform.localPosition = Vector3.Lerp(transform.localPosition, pos1, 20 * Time.deltaTime);
        size0 = Mathf.Lerp(size0, size1, 20 * Time.deltaTime);
        if(size0 != lastSize)
        {
            setSize(size0);
            lastSize = size0;
        }
	}

    private void setSize(float s)
    {
        tile.transform.localScale = new Vector3(s, s, 1);

        // Line length scales with the tile, 145 units at size 1. Half the 5-unit thickness is
        // subtracted so each line sits inside the edge: at size 1 the lines sit 70 units from
        // centre.
        float lineLen = 145f * s;
        float pos = lineLen/2 - 2.5f;

        lineLT.transform.localPosition = new Vector3(0, pos, -14);
        lineLT.transform.localScale = new Vector3(lineLen, 5, 1);
        lineRB.transform.localPosition = new Vector3(0, -pos, -14);
        lineRB.transform.localScale = new Vector3(lineLen, 5, 1);
        lineRT.transform.localPosition = new Vector3(pos, 0, -14);
        lineRT.transform.localScale = new Vector3(lineLen, 5, 1);
        lineLB.transform.localPosition = new Vector3(-pos, 0, -14);
        lineLB.transform.localScale = new Vector3(lineLen, 5, 1);
    }

    public void setTarget(Vector3 pos, float size)
    {
        pos1 = pos;
        size1 = size;
    }
}
