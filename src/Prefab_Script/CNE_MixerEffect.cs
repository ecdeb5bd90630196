/*
 * Fades a pooled sprite out and emits particles, then tells the region mixer and returns itself to
 * the pool; setUp must run after spawning so the mixer reference is set before the fade ends.
 */
using UnityEngine;
public class CNE_MixerEffect : MonoBehaviour {

	private CMP_RegionMixer _mixer = null;
	public CObjectPoolObject m_poolObject;
	public SpriteRenderer m_sprite;

	public ParticleSystem particleEffect;
	private float t;
	// Use this for initialization
	void Awake() {
		m_poolObject.m_spawnedEvent += reset;
		m_poolObject.m_preloadEvent += ObjectPoolPreload;
		t = 0;
	}

	void ObjectPoolPreload() {
		if(CGlobalMgr.SaveMgr.saveData.Setting.EnableEffect) {
			particleEffect.Emit(20);
			particleEffect.Clear();
		}
	}

	void reset() {
		t = 0;
	}
	
	// Update is called once per frame
	void Update () {
		// t reaches 1 after half a second; alpha 1 - t*t is 0.75 at t = 0.5.
		t += 2 * Time.deltaTime;
		m_sprite.color = new Color(1, 1, 1, 1 - t * t);
		if(t >= 1) {
			_mixer.effectRemoved(this);
			m_poolObject.returnToPool();
		}
	}

	public void setUp(CMP_RegionMixer mixer) {
		reset();

		_mixer = mixer;

		if(CGlobalMgr.SaveMgr.saveData.Setting.EnableEffect) {
			particleEffect.Emit(20);
		}

	}


}
