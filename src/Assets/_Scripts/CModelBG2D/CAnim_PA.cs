using UnityEngine;
[ExecuteInEditMode]
public class CAnim_PA : MonoBehaviour
{
    public Renderer addQuad;
    public Color addColor;
    // Use this for initialization
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {
        addQuad.sharedMaterial.SetColor("_TintColor", addColor);
    }
}
