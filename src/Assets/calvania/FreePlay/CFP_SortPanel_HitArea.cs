/*
 * Clicking this collider closes the sort panel through its reverse animation.
 */
using UnityEngine;

public class CFP_SortPanel_HitArea : MonoBehaviour {

    public CFP_SortPanel sortPanel;

    void OnMouseDown()
    {
        sortPanel.Cancel();
    }


}
