using UnityEngine;
/// <summary>
/// Name: IxriTroPostProcessBase
/// base of Ixritro's camera post processing effects: makes the material of the effect's shader,
/// which the effect fills before each render
/// </summary>
public abstract class IxriTroPostProcessBase : MonoBehaviour {
	protected Material _finalRenderPostProcessMaterial;

	protected abstract Shader _finalRenderPostProcessShader { get; }

	protected virtual void Awake()
	{
		_finalRenderPostProcessMaterial = new Material(_finalRenderPostProcessShader);
	}

	protected virtual void OnPreRender()
	{
	}
}
