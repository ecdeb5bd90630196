/*
 * Draws the player's score map as a line graph. Hits are grouped into 5-second slots, each slot's
 * average value times boundHeight becomes a point's y, and the points are spread evenly across
 * boundWidth. Start builds the points and calls Init on C4LineRenderer; Update then passes show to
 * the material's _MaskTexcoordU every frame.
 */
using UnityEngine;

public class C4LineRendererClient : MonoBehaviour {

    private C4LineRenderer c4LineRenderer;
    private Material mat;

    public float show = 0;
    public int pointCount = 20;
    public float lineWidth = 10f;
    public float boundWidth = 600f;
    public float boundHeight = 250f;
    
    void Start () {
        initLineRenderer();
    }

    void initLineRenderer() {

        // m_scoreMap 为打击量的 List<CMapPlayer.ScoreMapUnit> 类型集合
        System.Collections.Generic.List<CMapPlayer.ScoreMapUnit> scoreMap = CSingleton<CMapPlayer>.Instance.m_scoreMap;
        scoreMap.Sort();

        float time = 5f;
        // The point count comes from the time of the last entry after sorting; for example, a last
        // time of 47 gives 47/5 = 9, so 10 points. An empty score map throws here.
        pointCount = (int)(scoreMap[scoreMap.Count - 1].time / time) + 1;

        c4LineRenderer = GetComponent<C4LineRenderer>();
        c4LineRenderer.pointDatas = new C4LineRenderer.PointData[pointCount];

        int[] counter = new int[pointCount];

        //I want to generate an array of mesh.pointDatas
        for (int i = 0; i < scoreMap.Count; i++) {

            // Each hit's slot is time/5 rounded down, so time 12.3 goes to slot 2.
            int index = (int)(scoreMap[i].time / time);

            c4LineRenderer.pointDatas[index].localPos.y += scoreMap[i].value;
            counter[index]++;
        }

        float preValue = 0f;
        for (int i = 0; i < pointCount; i++) {
            // Y
            if (counter[i] != 0) {
                c4LineRenderer.pointDatas[i].localPos.y /= (float)counter[i];
                c4LineRenderer.pointDatas[i].localPos.y *= boundHeight;
            } else {
                if (i > 0) {
                    c4LineRenderer.pointDatas[i].localPos.y = c4LineRenderer.pointDatas[i - 1].localPos.y;
                } else {
                    c4LineRenderer.pointDatas[i].localPos.y = 0;
                }
            }

            // X
            c4LineRenderer.pointDatas[i].localPos.x = i * boundWidth / (float)(pointCount - 1);

            // Width
            c4LineRenderer.pointDatas[i].width = lineWidth;
        }
        
        c4LineRenderer.Init ();

        // sharedMaterial is the asset shared by every renderer using it, so the value set in
        // Update reaches all of them.
        mat = c4LineRenderer.GetComponent<MeshRenderer>().sharedMaterial;
    }

    void Update() {
        mat.SetFloat("_MaskTexcoordU", show);
    }
}
