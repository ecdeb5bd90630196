/*
 * Base for components that hold one side's note list and are moved to a given play time each
 * update or on reset.
 */
using UnityEngine;

public abstract class CMP_NoteRegion : MonoBehaviour
{
    public GameObject m_line;
    public abstract void updateNoteTime(double time);
    public abstract void setNoteList(CMapNoteListAsset notesList, EMapPlayRegionSide noteSide);
    public abstract void resetNoteTime(double time);
}
