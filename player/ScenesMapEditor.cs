// The stand-alone map editor's scene: the editor utility, and the map that it fills from the chart files in the
// folder where it is started (the song is a blank placeholder of the editor's build).
using UnityEngine;
using static Build;

public static partial class Scenes
{
    static void MapEditor()
    {
        CGlobalMgr.MapPlayer.get().m_asset = new CMapAsset { m_mapID = "_map_editor", m_audio = Sound("editor_song", 6f) };
        Obj("MapEditor").AddComponent<CStandAloneMapEditor>();
    }
}
