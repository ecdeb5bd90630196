/*
 * Pushes one colour to a set of sprite renderers, in edit mode as well as play mode. Each Update
 * compares colorTo with the last colour it applied and rewrites the followers only when the two
 * differ, either the whole colour or just the alpha.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CSpriteColorAssignation : MonoBehaviour {

    public SpriteRenderer[] Followers;

    public Color colorTo = new Color(1, 1, 1, 1);

    /// <summary>
    /// Starts at alpha 0 so that the default colorTo, with alpha 1, differs on the first Update and
    /// gets applied. If colorTo is set to exactly (1,1,1,0), nothing is pushed until it changes.
    /// </summary>
    private Color color = new Color(1, 1, 1, 0);

    public bool AlphaOnly;

	void Update () {
        if (color != colorTo)
        {
            color = colorTo;
            // AlphaOnly keeps each follower's own RGB and copies only the alpha.
            if (AlphaOnly)
            {
                for (var i = 0; i < Followers.Length; ++i)
                {
                    var newc = Followers[i].color;
                    newc.a = color.a;
                    Followers[i].color = newc;
                }
            }
            else
            {
                for (var i = 0; i < Followers.Length; ++i)
                {
                    Followers[i].color = color;
                }
            }
        }
	}
}
