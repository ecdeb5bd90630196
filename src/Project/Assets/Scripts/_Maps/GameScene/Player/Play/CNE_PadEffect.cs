/*
 * Pooled hit flash that fades out over 0.4 s, narrowing in x as alpha falls by 1 - t², then
 * returns itself to the pool and tells its pad. setup places it over the note's lanes with the
 * notes' mapping of position * 144 - 360.
 */
using UnityEngine;

public class CNE_PadEffect : MonoBehaviour
{
    private CMP_RegionPad _pad;
    public CObjectPoolObject m_poolObject;
    public SpriteRenderer m_sprite;
    public ParticleSystem particle_effect;
    private float t;

    private void Awake()
    {
        m_poolObject.m_spawnedEvent += reset;
        m_poolObject.m_preloadEvent += ObjectPoolPreload;
        t = 0f;
    }

    private void ObjectPoolPreload()
    {
        if (particle_effect && CGlobalMgr.SaveMgr.saveData.Setting.EnableEffect)
        {
            particle_effect.Emit(20);
            particle_effect.Clear();
        }
    }

    private void reset()
    {
        t = 0f;
    }

    private void Update()
    {
        // t runs from 0 to 1 over 0.4 s; at t = 0.5, alpha is 0.75 and the x scale is 0.9.
        t += Time.deltaTime / 0.4f;
        m_sprite.color = new Color(1f, 1f, 1f, 1f - t * t);
        m_sprite.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(0.6f, 1f, 1f), t * t);
        if (t >= 1f)
        {
            m_poolObject.returnToPool();
            _pad.effectRemoved(this);
        }
    }

    public void setup(INote note, CMP_RegionPad pad)
    {
        base.transform.localPosition = new Vector3(850f, note.m_noteAsset.m_position * 144f - 360f, 0f);
        base.transform.localScale = new Vector3(1f, note.m_noteAsset.m_width * 144f / 310f, 1f);
        _pad = pad;
        if (particle_effect && CGlobalMgr.SaveMgr.saveData.Setting.EnableEffect)
        {
            particle_effect.Emit((int)(10f * note.m_noteAsset.m_width));
        }
    }
}
