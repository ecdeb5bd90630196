/*
 * Moves a pooled note along its lane from the note's time and the song clock. While the note
 * approaches, noteSetTime places it between m_startLoc and m_endLoc. Once the note is more than
 * half the perfect window late, it slides toward m_exitLoc until exited reports true. Start and
 * restart reset both progress values so a reused pool object starts over.
 */
using UnityEngine;

public class CNoteMovement : MonoBehaviour {
	private CMapNoteAsset _noteAsset = null;
	public CMapNoteAsset m_noteAsset
	{
		get { return _noteAsset;}
		set { _noteAsset = value; }
	}
	public INote m_note;

	public CObjectPoolObject m_poolObj;

	public Vector3 m_startLoc, m_endLoc, m_exitLoc;

	public float m_enterSpeed = 2, m_exitSpeed = 2;

	private Transform myTran;

	private int accel;

	void Awake() {
		myTran = transform;
	}

	void Start () {
		accel = CSingleton<CMapPlayer>.Instance.m_mode.Accel;

		m_poolObj.m_spawnedEvent += restart;
		enterT = 0;
		exitT = 0;
		myTran = transform;
	}

	public void restart() {
		enterT = 0;
		exitT = 0;
		myTran = transform;
	}

	private double enterT;
	private float exitT;

	public float m_enteringTime {
		get { return (float)enterT; }
	}
	public float m_exitingTime {
		get { return exitT; }
	}

	public void noteSetTime(double now) {
		if (m_noteAsset.m_time >= now - CMapPlayer.PREFECT_TIME * 0.5f)
		{
			enterT = m_noteAsset.m_time - now;
			// With m_enterSpeed 2, a note 0.25 s ahead gives 1 - 0.5 = 0.5, halfway along.
			// Progress reaches 1 at the note's time and is clamped only when accel is 1 or 2.
			enterT = 1.0 - enterT * m_enterSpeed;

			if (accel == 1) {
				enterT = Mathf.Clamp01((float)enterT);
				enterT = (1 - Mathf.Cos((float)enterT * Mathf.PI * 0.5f));
				enterT = Mathf.Min((float)enterT, 1);
			} else if (accel == 2) {
				enterT = Mathf.Clamp01((float)enterT);
				enterT = (1 - Mathf.Cos((float)enterT * Mathf.PI * 0.5f));
				enterT = Mathf.Min((float)(enterT * enterT), 1);
			}

			myTran.localPosition = m_startLoc + (m_endLoc - m_startLoc) * (float)enterT;
		}
		else
		{
			/* Beware of time travel! */
			enterT = -CMapPlayer.PREFECT_TIME * 0.5f;

			enterT = 1.0 - enterT * m_enterSpeed;
			if (accel == 1 || accel == 2)
				enterT = Mathf.Clamp01((float)enterT);
			
			// With m_exitSpeed 2, exit progress is full 0.5 s after the note's time.
			exitT = ((float)now - m_noteAsset.m_time) * m_exitSpeed;
			exitT = Mathf.Clamp01(exitT);

			myTran.localPosition = Vector3.Lerp(m_startLoc + (m_endLoc - m_startLoc) * (float)enterT, m_exitLoc, exitT);
		}
	}

	public bool exited () {
		if (exitT == 1) {
			return true;
		} else {
			return false;
		}
	}
}
