/*
 * Contract through which game code moves a note in time, hits it and removes it.
 */
using UnityEngine;

public interface INote
{
	CMapNoteAsset m_noteAsset { get; set; }

	CNoteMovement m_noteMovement { get; }

	bool m_noteDetection { get; }

	void updateNoteTime (double time);

	bool noteHit (Touch touch, ENoteHitGrade grade);

	void destroy ();
}
