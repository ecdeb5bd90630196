/*
 * Deactivates its object on Awake once the saved rank reaches rankToDisapplear.
 */
using UnityEngine;

public class CFP_TutorialDisappear : MonoBehaviour {
    public int rankToDisapplear = 10;

    void Awake() {
        if (rankToDisapplear <= CGlobalMgr.SaveMgr.saveData.PlayerInfo.Rank) {
            gameObject.SetActive(false);
        }
    }
}
