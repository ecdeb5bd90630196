/*
 * Pooled hit flash for a piano lane. setup places and sizes it from the note's width; Update then
 * fades it and narrows it sideways over 0.4 s, notifies the region and returns the object to the
 * pool.
 */
using UnityEngine;

public class CNE_PianoEffect : MonoBehaviour
{
	private void Awake()
	{
		// The spawn event resets t so that a reused object restarts its fade.
		this.m_poolObject.m_spawnedEvent += this.reset;
		this.m_poolObject.m_preloadEvent += this.ObjectPoolPreload;
		this.t = 0f;
	}

	private void ObjectPoolPreload()
	{
		if (this.particle_effect != null && CGlobalMgr.SaveMgr.saveData.Setting.EnableEffect)
		{
			this.particle_effect.Emit(20);
			this.particle_effect.Clear();
		}
	}

	private void reset()
	{
		this.t = 0f;
	}

	private void Update()
	{
		// t reaches 1 after 0.4 s. The alpha is 1 - t², so at 0.2 s, t is 0.5 and the alpha is
		// 0.75.
		this.t += Time.deltaTime / 0.4f;
		this.m_sprite.color = new Color(1f, 1f, 1f, 1f - this.t * this.t);
		this.m_sprite.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(0.6f, 1f, 1f), this.t * this.t);
		if (this.t >= 1f)
		{
			this._piano.effectRemoved(this);
			this.m_poolObject.returnToPool();
		}
	}

	public void setup(INote note, CMP_RegionPiano piano)
	{
		this.reset();
		// A horizontal jitter from -25 up to 25, taken from the clock.
		float d = 5000f * (Time.time % 0.01f) - 25f;
		base.transform.localPosition = note.m_noteMovement.m_endLoc + new Vector3(note.m_noteAsset.m_width * CMP_RegionPiano.WIDTH / 10f + d, 0f, 0f);
		// Scales with the note's width: width 1 with WIDTH 1500 gives 1500 / 5 / 310, about 0.97.
		base.transform.localScale = new Vector3(note.m_noteAsset.m_width * CMP_RegionPiano.WIDTH / 5f / 310f, 1f, 1f);
		this._piano = piano;
		if (this.particle_effect != null && CGlobalMgr.SaveMgr.saveData.Setting.EnableEffect)
		{
			this.particle_effect.Emit((int)(20f * note.m_noteAsset.m_width));
		}
	}

	private CMP_RegionPiano _piano;

	public CObjectPoolObject m_poolObject;

	public SpriteRenderer m_sprite;

	public ParticleSystem particle_effect;

	private float t;
}
