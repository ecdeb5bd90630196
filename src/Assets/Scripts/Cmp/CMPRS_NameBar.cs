/*
 * Shows the name, square and sub-square sprites for a map level on three renderers.
 */
using UnityEngine;

public class CMPRS_NameBar : MonoBehaviour
{
    [SerializeField]
    SpriteRenderer LevelNameSp;

    [SerializeField]
    SpriteRenderer levelSqareSp;

    [SerializeField]
    SpriteRenderer levelSubSquareSp;

    [SerializeField]
    Sprite[] levelName;

    [SerializeField]
    Sprite[] levelSqare;

    [SerializeField]
    Sprite[] levelSubSquare;

    public void SetLevel(EMapLevelName level)
    {
        // The enum's integer value indexes all three arrays, so each needs one sprite per
        // EMapLevelName value in enum order.
        int lv = (int)level;
        LevelNameSp.sprite = levelName[lv];
        levelSqareSp.sprite = levelSqare[lv];
        levelSubSquareSp.sprite = levelSubSquare[lv];
    }
}
