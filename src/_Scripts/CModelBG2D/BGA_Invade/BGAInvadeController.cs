/*
 * Keeps a background animation and its child RotateZ and SinMove scripts in step with the
 * CMP_BGAnim's play and pause events, and spawns a missile on perfect notes when
 * shouldSpawnMissile allows. The event handlers only set shouldUpdateAll and start or stop the
 * animation. Update then copies that flag to every cached script, and to the Animation component's
 * enabled state, each frame.
 */
using UnityEngine;

namespace BGAInvade
{
    public class BGAInvadeController : MonoBehaviour
    {

        private RotateZ[] allRotateZScripts;
        private SinMove[] allSinMoveScripts;

        private Animation animationBGAInvade;
        public bool shouldUpdateAll = true;

        private IxriTroGOSpawnInOrder missileSpawnScript;

        public bool shouldSpawnMissile = false;

        float currentTime = 0.0f;

        void Start()
        {

            //Refresh All gameobject
            allRotateZScripts = GetComponentsInChildren<RotateZ>();

            allSinMoveScripts = GetComponentsInChildren<SinMove>();

            animationBGAInvade = GetComponent<Animation>();

            missileSpawnScript = GetComponentInChildren<IxriTroGOSpawnInOrder>();

            // The animation starts stopped and disabled, but the first Update sets enabled back to
            // shouldUpdateAll, which is true by default.
            animationBGAInvade.Stop();
            animationBGAInvade.enabled = false;

            CMP_BGAnim BGA = GetComponent<CMP_BGAnim>();

            BGA.onPlay += PlayNow;
            BGA.onPause += PauseNow;
            BGA.onPerfect += SpawnMissle;

        }
        void PlayNow()
        {
            shouldUpdateAll = true;

            Animation bga = animationBGAInvade;
            if (bga != null)
            {
                //Animation rewind and stop the stupid destroyed-readded-goes back to beginning problem
                bga.Rewind();

                // Speed and start time share the factor 12/96 × 1.65 = 0.20625. For example, 120
                // bars per minute gives a speed of 2 × 0.20625 = 0.4125, and bar time 8 starts the
                // clip at 1.65.
                bga[bga.clip.name].speed = (CSingleton<CMapPlayer>.Instance.m_mapAsset.m_barPerMin / 60f) * 12f / 96f * 1.65f;

                // Only an exact zero bar time adds the map's time offset.
                if (CSingleton<CMapPlayer>.Instance.barTime != 0)
                {
                    bga[bga.clip.name].time = (float)CSingleton<CMapPlayer>.Instance.barTime * 12f / 96f * 1.65f;
                }
                else
                {
                    bga[bga.clip.name].time = (float)CSingleton<CMapPlayer>.Instance.barTime * 12f / 96f * 1.65f
                        + CSingleton<CMapPlayer>.Instance.m_mapAsset.m_timeOffset;
                }

                bga.Play();
            }
        }


        void PauseNow()
        {

            shouldUpdateAll = false;
            animationBGAInvade.Stop();

        }

        void SpawnMissle(INote note)
        {

            if (shouldSpawnMissile)
            {
                missileSpawnScript.SpawnPrefab();
            }
        }

        void Update()
        {
            setShouldUpdateToAllScript(shouldUpdateAll);
        }

        void setShouldUpdateToAllScript(bool shouldUpdate)
        {
            foreach (RotateZ script in allRotateZScripts)
            {
                script.shouldUpdate = shouldUpdate;
            }

            foreach (SinMove script in allSinMoveScripts)
            {
                script.shouldUpdate = shouldUpdate;
            }

            animationBGAInvade.enabled = shouldUpdateAll;
        }
    }
}
