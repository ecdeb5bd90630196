/*
 * Shows a single grade badge under this object, replacing any badge shown before. setGrade picks a
 * prefab by the enum's integer value, setGradeNo uses the no-grade prefab, and both reset the
 * local position and scale and shrink any particle to 0.6.
 */
using UnityEngine;

public class CFP_Grade : MonoBehaviour {

    /// <summary>
    /// Indexed by (int)EGameGrade, so the array order must follow the enum order.
    /// </summary>
    public GameObject[] gradeGO;

    public GameObject gradeNo;

    public CGrade now;

	public void setGrade(EGameGrade grade)
    {
        if(now != null)
        {
            // The old badge is destroyed first, so only one instance exists under this object at a
            // time.
            Destroy(now.gameObject);
            now = null;
        }
        now = Object.Instantiate(gradeGO[(int)grade]).GetComponent<CGrade>();
        now.transform.parent = transform;
        now.transform.localPosition = Vector3.zero;
        now.transform.localScale = Vector3.one;
        if (now.particle != null)
            now.particle.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
    }

    public void setGradeNo()
    {
        if (now != null)
        {
            Destroy(now.gameObject);
            now = null;
        }
        now = Object.Instantiate(gradeNo).GetComponent<CGrade>();
        now.transform.parent = transform;
        now.transform.localPosition = Vector3.zero;
        now.transform.localScale = Vector3.one;
        if (now.particle != null)
            now.particle.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
    }
}
