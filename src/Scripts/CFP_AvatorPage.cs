/*
 * Shows the owned avatars as a horizontal strip of buttons, padded with empty slots, and fills in
 * the name and skills of an avatar. Start filters the global avatar list by ownership, creates one
 * button for each owned avatar 250 units apart and stores each button by id. Each button's
 * selection callback selects only the matching button and passes the id to the CFP_Avator
 * singleton. setAvatorUI resets three skill slots and then fills one slot for each skill.
 */
using UnityEngine;
using System.Collections.Generic;

public class CFP_AvatorPage : MonoBehaviour
{
    public GameObject AvatorBtnPF;
    public GameObject EmptyAvatorBtnPF;
    [Space(10)]
    public RectTransform view;

    public UnityEngine.UI.Text AvatorName;
    public UnityEngine.UI.Text[] SKillType;
    public UnityEngine.UI.Text[] SKillInfo;
    public UnityEngine.UI.Text[] SKillDesc;
    public GameObject[] SKillEmpty;

    /// <summary>
    /// Buttons are keyed by avatar id, so a repeated id keeps only its last button.
    /// </summary>
    Dictionary<string, CFP_Avator_Btn> btns = new Dictionary<string, CFP_Avator_Btn>();
	// Use this for initialization
	void Start ()
    {
        // Nothing is built when the global list is null.
        if (CAvatorList.g_avatorList == null)
            return;

        List<CAvatorList.AvatorInfo> civatorList = new List<CAvatorList.AvatorInfo>();
        CSaveFactory2.PlayerInfo playerInfo = CGlobalMgr.SaveMgr.saveData.PlayerInfo;
        for (int i = 0; i < CAvatorList.g_avatorList.avators.Count;i++ )
        {
            if (playerInfo.isItemOwned(CAvatorList.g_avatorList.avators[i].id))
            {
                civatorList.Add(CAvatorList.g_avatorList.avators[i]);
            }
        }
        int amount = civatorList.Count;
        var avatorList = civatorList;

        // The width covers the owned buttons: with 3 avatars it is 250 * 2 + 256 = 756, which
        // spans centers 128 to 628 plus half a button on each side.
        view.sizeDelta = new Vector2(250 * (amount - 1) + 256, 300);
        for (int i = 0; i < amount; i++)
        {
            var obj = GameObject.Instantiate(AvatorBtnPF);
            obj.transform.parent = view;
            obj.transform.localPosition = new Vector3(128 + i * 250, -140, 0);
            var btn = obj.GetComponent<CFP_Avator_Btn>();
            btns[avatorList[i].id] = btn;
            
            btn.baseImage.sprite = avatorList[i].thumb;
            btn.info = avatorList[i];
            btn.Select(false, false);
            // On selection, every stored button is deselected except the one whose id matches, and
            // then the avatar itself is changed.
            btn.onPlayerSelected += delegate(CAvatorList.AvatorInfo info)
            {

                foreach (var pair in btns)
                {
                    if (pair.Key != info.id)
                    {
                        pair.Value.Select(false);
                    }
                    else
                    {
                        pair.Value.Select(true);
                    }
                }
                CSingleton<CFP_Avator>.Instance.setAvator(info.id);
            };
        }

        // Pads the strip to 8 slots: with 3 owned avatars, slots 3 to 7 get empty buttons, and
        // with 8 or more owned avatars none are added.
        for (int i = amount; i < 8; i++)
        {
            var obj = GameObject.Instantiate(EmptyAvatorBtnPF);
            obj.transform.parent = view;
            obj.transform.localPosition = new Vector3(128 + i * 250, -140, 0);
        }

        // Always adds four more empty slots after max(amount, 8): with 3 owned avatars these are
        // slots 8 to 11, and with 10 they are slots 10 to 13.
        for (int i = Mathf.Max(amount,8); i < Mathf.Max(amount, 8) + 4; i++)
        {
            var obj = GameObject.Instantiate(EmptyAvatorBtnPF);
            obj.transform.parent = view;
            obj.transform.localPosition = new Vector3(128 + i * 250, -140, 0);
        }
        // The saved avatar is highlighted only if it is owned and has a button, which avoids a
        // missing-key lookup.
        if (btns.ContainsKey(CGlobalMgr.SaveMgr.saveData.PlayerInfo.AvatorID))
        {
            btns[CGlobalMgr.SaveMgr.saveData.PlayerInfo.AvatorID].Select(true, false);
        }
    }

    public void setAvatorUI(string id)
    {
        // Returns without changing the UI when the lookup gives null.
        var avatorInfo = CAvatorList.g_avatorList[id];
        if (avatorInfo == null)
            return;
        AvatorName.text = avatorInfo.name;

        // Resets the three slots to the empty state, so each skill array needs at least three
        // entries.
        for (int i = 0; i < 3; i++)
        {
            SKillDesc[i].gameObject.SetActive(false);
            SKillInfo[i].gameObject.SetActive(false);
            SKillType[i].gameObject.SetActive(false);
            SKillEmpty[i].SetActive(true);
        }

        // Each skill fills the slot with the same index, so a skill count above the array sizes
        // would run out of range.
        for (int i = 0; i < avatorInfo.skills.Count; i++)
        {
            // A slot stops showing as empty even when the skill type is NONE or its boost getter
            // returns null, and in that case its labels stay hidden.
            SKillEmpty[i].SetActive(false);
            var skill = avatorInfo.skills[i];
            switch (skill.type)
            {
                case CAvatorList.EAvatorSkill.NONE:
                    break;
                case CAvatorList.EAvatorSkill.EXP_BOOST:
                    var expBoost = skill.GetEXPBoost();
                    if(expBoost != null)
                    {
                        SKillType[i].text = "Exp";
                        SKillType[i].gameObject.SetActive(true);
                        // A percent of 15 shows as "+15%".
                        SKillInfo[i].text = "+" + expBoost.percent +"%";
                        SKillInfo[i].gameObject.SetActive(true);
                    }
                    break;
                case CAvatorList.EAvatorSkill.EXP_BOOST_GENRE:
                    var genreBoost = skill.GetEXPGenreBoost();
                    if (genreBoost != null)
                    {
                        SKillType[i].text = "Exp";
                        SKillType[i].gameObject.SetActive(true);
                        SKillInfo[i].text = "+" + genreBoost.percent + "%";
                        SKillInfo[i].gameObject.SetActive(true);
                        // The genre boost also shows its genre in parentheses in the description
                        // slot.
                        SKillDesc[i].text = "(" + genreBoost.genre + ")";
                        SKillDesc[i].gameObject.SetActive(true);
                    }
                    break;
                case CAvatorList.EAvatorSkill.HP_BOOST:
                    var hpBoost = skill.GetHpBoost();
                    if (hpBoost != null)
                    {
                        SKillType[i].text = "Hp";
                        SKillType[i].gameObject.SetActive(true);
                        SKillInfo[i].text = "+" + hpBoost.percent + "%";
                        SKillInfo[i].gameObject.SetActive(true);
                    }
                    break;
                case CAvatorList.EAvatorSkill.HEAL_BOOST:
                    var healBoost = skill.GetHealBoost();
                    if (healBoost != null)
                    {
                        SKillType[i].text = "Heal";
                        SKillType[i].gameObject.SetActive(true);
                        SKillInfo[i].text = "+" + healBoost.percent + "%";
                        SKillInfo[i].gameObject.SetActive(true);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
