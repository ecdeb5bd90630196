/*
 * Lets a pooled object raise spawn and preload events for its own components, activating itself on
 * spawn and deactivating after being handed back to m_pool.
 */
using UnityEngine;

public class CObjectPoolObject : MonoBehaviour {

	[HideInInspector] public CObjectPool m_pool;
	[HideInInspector] public string m_objectPoolName;

	public delegate void OnSpawnedEvent();
	public event OnSpawnedEvent m_spawnedEvent;

	public delegate void OnPreloadEvent();
	public event OnPreloadEvent m_preloadEvent;

	public void spawned() {
		gameObject.SetActive (true);
		if(m_spawnedEvent != null) {
			m_spawnedEvent();
		}
	}

	public void returnToPool() {
		m_pool.returnObject ( this );
		gameObject.SetActive (false);
	}

	public void preload() {
		if(m_preloadEvent != null) m_preloadEvent();
	}

}
