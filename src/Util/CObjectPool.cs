/*
 * Keeps named lists of idle instances, one for each configured prefab. Awake instantiates
 * m_preSpawnNumber copies of each prefab, calling preload on the first, returns them all to the
 * idle lists and disables the component. getObject hands out the first idle instance or
 * instantiates a new one, then calls spawned on it. returnObject puts an instance back and
 * reparents it under the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class CObjectPool : MonoBehaviour {

	[System.Serializable]
	public class CPrefab {
		public string m_name;
		public GameObject m_prefab;
		public int m_preSpawnNumber;
	}

	[SerializeField] public List<CPrefab> m_prefab = new List<CPrefab>();
	private Dictionary<string, GameObject> _prefabSearchList = new Dictionary<string, GameObject>();
	private Dictionary<string, List<CObjectPoolObject> > _pool = new Dictionary<string, List<CObjectPoolObject> >();

	void Awake() {
		foreach(var p in m_prefab) {
			// A later entry with the same name replaces the earlier entry's list and prefab.
			_pool[p.m_name] = new List<CObjectPoolObject>();
			_prefabSearchList[p.m_name] = p.m_prefab;
			if(p.m_preSpawnNumber > 0) {
				var o = spawnObject(p.m_name);
				o.preload();
				o.returnToPool();
			}
			// Starts at 1 because the first copy was already made above.
			for(int i = 1 ; i < p.m_preSpawnNumber; ++i) {
				spawnObject(p.m_name).returnToPool();
			}
		}
		enabled = false;
	}

	private CObjectPoolObject spawnObject(string name) {
		var obj = GameObject.Instantiate(_prefabSearchList[name]);
		var o = obj.GetComponent<CObjectPoolObject>();
		if(o == null) {
			Debug.LogWarning(string.Empty + _prefabSearchList[name] + " don not contain \"CObjectPoolObject\" Component!");
		}
		// Each instance records its pool and name so that returnObject can find the right list.
		o.m_pool = this;
		o.m_objectPoolName = name;
		return o;
	}

	public CObjectPoolObject getObject(string name) {
		// An unregistered name throws KeyNotFoundException from the dictionary.
		var p = _pool[name];
		CObjectPoolObject o = null;
		if(p.Count == 0) {
			o = spawnObject(name);
		}
		else {
			// Takes from the front while returns are appended, so idle instances are reused in the
			// order they were returned.
			o = p[0];
			p.RemoveAt(0);
		}
		o.spawned();
		return o;
	}
	public void returnObject(CObjectPoolObject obj) {
		_pool[obj.m_objectPoolName].Add(obj);
		obj.transform.parent = transform;
	}
	public int getPoolCount(string name) {
		// Counts only idle instances; an unknown name gives 0.
		if(_pool.ContainsKey(name)) {
			return _pool[name].Count;
		}
		return 0;
	}
}
