using UnityEngine;
using System;
using System.Collections;

public class CLoadPkgMgr
{
	// The game's assets by name, as files under Resources (data assets are JSON text).
	public static T get<T>(string name) where T : UnityEngine.Object
	{
		return Resources.Load<T>(name);
	}

	public class CLoadPkgAsynOp<T> : IDisposable where T : UnityEngine.Object
	{
		public T obj;
		public bool isDone;
		public float progress;

		public T asset
		{
			get { return obj; }
		}

		public IEnumerator getAsyn(string name)
		{
			obj = CLoadPkgMgr.get<T>(name);
			progress = 1f;
			isDone = true;
			yield break;
		}

		public void Dispose()
		{
			obj = null;
		}
	}
};
