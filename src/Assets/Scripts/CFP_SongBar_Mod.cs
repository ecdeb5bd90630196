/*
 * Shows each mod slot as on or off: entry i of m picks sp1[i] when true and sp0[i] otherwise, for
 * at most eight slots.
 */
using UnityEngine;

public class CFP_SongBar_Mod : MonoBehaviour
{
    public SpriteRenderer[] mods;
    public Sprite[] sp0;
    public Sprite[] sp1;

    public void setMod(bool[] m)
	{
        for (int i = 0; i < 8 && i < m.Length ; i++)
        {
            if (m[i])
            {
                mods[i].sprite = sp1[i];
            }
            else
            {
                mods[i].sprite = sp0[i];
            }
        }
    }
}
