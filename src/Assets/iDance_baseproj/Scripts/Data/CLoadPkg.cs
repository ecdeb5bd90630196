/*
 * Scriptable asset holding one serialized object reference and reporting no sub-objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class CLoadPkg : CScriptableObject
{
	[SerializeField]
	public Object m_object;

	public override List<Object> getSubObject()
	{
		return null;
	}
};
