// The song select's full player info (opened from the mascot's bubble): its tabs and three pages side by side,
// the player's numbers, the avatar page, and the code entry; the news board (shown once a session); the double-exp timer.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    /// <summary>
    /// Builds the full player info under root and returns its component; the avatar page made on
    /// the way comes back through avatorPage, and the whole panel is left inactive.
    /// </summary>
    static CFP_FullPlayerInfo PlayerInfo(GameObject root, CFP_AvatorFrame frame, CFP_UIAnimation fpui, out CFP_AvatorPage avatorPage)
    {
        GameObject go = Obj("PlayerInfo", root, new Vector3(0, 0, -2000));
        CFP_FullPlayerInfo p = go.AddComponent<CFP_FullPlayerInfo>();
        p.frame = frame;
        p.fpui = fpui;
        p.back = Button("Back", go, new Vector3(-860, 480, 0));
        go.AddComponent<CUI_AndriodBackBtn>().button = p.back;

        GameObject tabs = Obj("Tabs", go, new Vector3(0, 480, 0));
        C4_PlayerInfoUI_PageSwitcher switcher = tabs.AddComponent<C4_PlayerInfoUI_PageSwitcher>();
        // Tabs go Info, Character, Code because the switcher casts each tab's index to its Page
        // value, so reordering them changes which page a tab reports.
        switcher.tabs = new[] { Button("Info", tabs, new Vector3(-400, 0, 0)), Button("Character", tabs, Vector3.zero), Button("Code", tabs, new Vector3(400, 0, 0)) };
        p.Set("pageSwitcher", switcher);

        GameObject pages = Obj("Pages", go);
        // The three pages sit side by side, 1920 apart on x: Info at 0, Character at 1920 and Code
        // at 3840.
        p.pages = pages.transform;
        GameObject info = Obj("Info", pages);
        p.bits = Numbers("Bits", info, 7, 300, 300);
        p.rank = Numbers("Rank", info, 3, 300, 200);
        p.limit = Numbers("RankLimit", info, 3, 600, 200);
        p.exp = Numbers("Exp", info, 7, 300, 100);
        p.bar = (RectTransform)Obj("ExpBar", info, true).transform;
        p.premium = SR(info, "Premium", new Vector3(600, 300, 0));
        p.premiumOn = Art("premium_on");
        p.premiumOff = Art("premium_off");
        p.lastSyncTime = Obj("LastSync", info, new Vector3(300, 0, 0)).AddComponent<TextMesh>();
        p.achievementBtn = Button("Achievements", info, new Vector3(-600, -400, 0));
        // Counts run left to right from x -600 in steps of 150, so O is at -600 and D at -600 +
        // 150 * 7 = 450; they follow EGameGrade's first eight values, which leaves E and F without
        // a count.
        string[] grades = { "O", "Y", "X", "S", "A", "B", "C", "D" };
        CNumberView[] counts = new CNumberView[grades.Length];
        for (int i = 0; i < grades.Length; i++)
            counts[i] = Numbers(grades[i], info, 3, -600 + 150 * i, -200);
        // Assigned by index, so grades and these fields must stay in the same order.
        p.ONum = counts[0]; p.YNum = counts[1]; p.XNum = counts[2]; p.SNum = counts[3];
        p.ANum = counts[4]; p.BNum = counts[5]; p.CNum = counts[6]; p.DNum = counts[7];
        p.TotalNum = Numbers("TotalScore", info, 12, 300, -300);
        p.TotalExp = Numbers("TotalExp", info, 12, 300, -400);

        // Returned only through the out parameter; nothing here stores it on p.
        avatorPage = AvatorPage(Obj("Character", pages, new Vector3(1920, 0, 0)));

        GameObject code = Obj("Code", pages, new Vector3(3840, 0, 0));
        GameObject field = Obj("Field", code);
        p.codeText = field.AddComponent<CUI_TextField>();
        p.codeText.text = "";
        p.codeText.textDisplay = Obj("Text", field, true).AddComponent<Text>();
        p.codeEntry = Button("Enter", code, new Vector3(0, -200, 0));
        go.SetActive(false);
        return p;
    }

    static void Announcement(GameObject root)
    {
        GameObject go = Obj("Announcement", root, true);
        go.transform.localPosition = new Vector3(0, 0, -2500);
        CFP_Announcement a = go.AddComponent<CFP_Announcement>();
        a.parent = (RectTransform)Obj("Rows", go, true).transform;
        a.scorll = Obj("Scrollbar", go, true).AddComponent<Scrollbar>();
        // rows gets what Engine.Asset makes of a builder for one row, which carries an Image, a
        // child Text and a tap handler.
        a.rows = Engine.Asset(() =>
        {
            GameObject row = Obj("Row", null, true);
            CFP_AnnouncementRow r = row.AddComponent<CFP_AnnouncementRow>();
            r.img = row.AddComponent<Image>();
            r.text = Obj("Text", row, true).AddComponent<Text>();
            // A tap makes UIButton send OnPressed to r by SendMessage, so the name must match a
            // method on CFP_AnnouncementRow.
            row.AddComponent<UIButton>().Set("target", r).Set("method", "OnPressed");
            return row;
        });
    }

    static void DoubleExp(GameObject root)
    {
        GameObject go = Obj("DoubleExp", root, new Vector3(-1500, 280, -1800));
        // CFP_DoubleExp gets its own transform and the seconds, minutes and hours counters by
        // field name, with minutes at x -300 and hours at -600.
        go.AddComponent<CFP_DoubleExp>().Set("myTran", go.transform).Set("s", Numbers("Seconds", go, 2))
          .Set("m", Numbers("Minutes", go, 2, -300)).Set("h", Numbers("Hours", go, 2, -600));
    }
}
