/*
 * Base ScriptableObject whose getSubObject gives null unless a subclass overrides it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CScriptableObject : ScriptableObject
{
	public virtual List<Object> getSubObject()
	{
		return null;
	}
};
