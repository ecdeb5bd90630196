using UnityEngine;
/// <summary>
/// C GB a_forget me not.
/// </summary>
public class CGBA_forgetMeNot : MonoBehaviour {
    //fce
    public Renderer lightRen;
    // Use this for initialization
    void Start()
    {

    }
    // Update is called once per frame
    void Update ()
    {
        if (CSingleton<CMapPlayer>.Instance.m_isPlaying)
        {
            float bt = (float)CSingleton<CMapPlayer>.Instance.barTime;
            float blink = Mathf.Abs((bt % 2) - 1);
            blink = 0.2f * blink + 0.1f;
            lightRen.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, blink));
        }
	}
}
