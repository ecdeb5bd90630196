/*
 * Cross-fades the level-name banner between two sprite renderers. setLevelName loads the new
 * sprite into `next`, places it off to the right and makes it transparent. Update then slides
 * `next` to the centre while `current` slides left and fades out. At the end the two renderers
 * swap roles.
 */
using UnityEngine;

public class CFP_LevelName : MonoBehaviour {

    [SerializeField]
    public SpriteRenderer current;
    [SerializeField]
    public SpriteRenderer next;

    [SerializeField]
    private Sprite[] levelNameSprite;

    private EMapLevelName last;

    [SerializeField]
    private float fadeLength = 400f;

    /// <summary>
    /// Transition progress from 0 to 100. A value of 100 means idle.
    /// </summary>
    private float t = 100f;

    void Start () {
        setLevelName(EMapLevelName.TECH);
    }

    void Update () {
        if (!Mathf.Approximately(t, 100))
        {
            // t eases toward 100 at rate 20·deltaTime per frame. It only sets when the cross-fade
            // ends, not the sprite motion.
            t = Mathf.Lerp(t, 100, 20 * Time.deltaTime);

            var f = 20 * Time.deltaTime;

            next.transform.localPosition = Vector3.Lerp(next.transform.localPosition, Vector3.zero, f);
            next.color = Color.Lerp(next.color, Color.white, f);

            current.transform.localPosition = Vector3.Lerp(current.transform.localPosition, new Vector3(-fadeLength, 0, 0), f);
            current.color = Color.Lerp(current.color, new Color(1, 1, 1, 0), f);

            // Within 2 of the end, both sprites snap to their final state and the renderers swap,
            // so `current` always holds the visible name.
            if((100-t) < 2)
            {
                next.transform.localPosition = Vector3.zero;
                next.color = Color.white;
                current.transform.localPosition = new Vector3(-fadeLength, 0, 0);
                current.color = new Color(1, 1, 1, 0);

                var c = next;
                next = current;
                current = c;
                t = 100;
            }
        }
    }

    public void setLevelName(EMapLevelName levelname)
    {
        // Setting the same name again does nothing. A new name in mid-transition restarts the
        // slide from the right.
        if (last != levelname)
        {
            last = levelname;
            next.sprite = levelNameSprite[(int)levelname];

            t = 0;
            next.transform.localPosition = new Vector3(fadeLength, 0, 0);
            next.color = new Color(1, 1, 1, 0);
        }
    }
}
