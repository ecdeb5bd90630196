using UnityEngine;
[ExecuteInEditMode]
public class VFX_MengMo : MonoBehaviour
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
