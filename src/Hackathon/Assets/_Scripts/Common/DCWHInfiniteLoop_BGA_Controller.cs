/*
 * Links a background animation to the events of its CMP_BGAnim. Pause and play turn the child
 * camera lerp and every child RotatingCircularMesh off and on, and a perfect note at full score
 * starts post-process bursts. Each effect is a coroutine that rewrites fields of one
 * IxriTroGeneralPostProcess every frame, and that component sends the fields to its shader before
 * rendering. Start caches the components, subscribes to the events, then starts a brightness fade
 * in from black and a vignette fade in.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// DC whunt infinite BGA controller.
/// control the effects of the BGA between Play and Pause states, as well as managing performance burst during perfect note 
/// </summary>
[RequireComponent(typeof(CMP_BGAnim))]
public class DCWHInfiniteLoop_BGA_Controller : MonoBehaviour
{
    OrthCamLerp orthCamLerpScript;

    RotatingCircularMesh[] rotatingCircularMeshScripts;

	IxriTroGeneralPostProcess ixriTroGeneralPostProcessScript;
    void Start()
    {
        orthCamLerpScript = GetComponentInChildren<OrthCamLerp>();

        rotatingCircularMeshScripts = GetComponentsInChildren<RotatingCircularMesh>();

		ixriTroGeneralPostProcessScript = GetComponentInChildren<IxriTroGeneralPostProcess>();

        CMP_BGAnim bga = GetComponent<CMP_BGAnim>();
        //Make control script respond correctly on pause and resume
        bga.onPlay += ResumeNow;
        bga.onPause += PauseNow;
        //Make super notes trigger performance burst
        bga.onPerfect += checkIfAllPerfectAtLastNode;

        //Make BGA fade in from black
        StartCoroutine(fadeInFromBlackToOriginalBrightness());

        //Make post process #2 - vignette fade in fromBlack
        StartCoroutine(fadeInToOriginalVignette());
    }

    void checkIfAllPerfectAtLastNode(INote note)
    {
        // This runs on every perfect note, but the bursts start only while the score is exactly
        // 1000000.
        if (CSingleton<CMapPlayer>.Instance.m_score == 1000000)
        {
            StartCoroutine(ChromaticAberrationBurst());
            StartCoroutine(brightnessBurst());
        }
    }

    void ResumeNow()
    {
        orthCamLerpScript.enabled = true;

        foreach (RotatingCircularMesh script in rotatingCircularMeshScripts)
        {
            script.enabled = true;
        }
    }

    void PauseNow()
    {
        orthCamLerpScript.enabled = false;

        foreach (RotatingCircularMesh script in rotatingCircularMeshScripts)
        {
            script.enabled = false;
        }
    }

    IEnumerator ChromaticAberrationBurst()
    {
        // The value read here is restored at the end, so a burst that starts while another is
        // still decaying treats the raised value as its original.
        float originalChromaticAberrationIntensity = ixriTroGeneralPostProcessScript._ChromaticAberrationIntensity;

        ixriTroGeneralPostProcessScript._ChromaticAberrationIntensity = originalChromaticAberrationIntensity * 50f;

        // With a factor of 50 and 0.95 per frame, the decay takes about 77 frames, since 0.95^77 ≈
        // 0.019, which is below 1/50. An original of zero skips the loop.
        while (ixriTroGeneralPostProcessScript._ChromaticAberrationIntensity > originalChromaticAberrationIntensity)
        {
            ixriTroGeneralPostProcessScript._ChromaticAberrationIntensity = ixriTroGeneralPostProcessScript._ChromaticAberrationIntensity * 0.95f;
            yield return null;
        }

        ixriTroGeneralPostProcessScript._ChromaticAberrationIntensity = originalChromaticAberrationIntensity;

    }

    IEnumerator brightnessBurst()
    {
        float originalBrightness = ixriTroGeneralPostProcessScript._Brightness;

        ixriTroGeneralPostProcessScript._Brightness = originalBrightness * 3f;

        // Brightness starts at three times the original and falls 0.25% per frame until it reaches
        // half, which takes about 716 frames. It is then left at half the original value.
        while (ixriTroGeneralPostProcessScript._Brightness > originalBrightness * 0.5f)
        {
            ixriTroGeneralPostProcessScript._Brightness = ixriTroGeneralPostProcessScript._Brightness * 0.9975f;
            yield return null;
        }

        ixriTroGeneralPostProcessScript._Brightness = originalBrightness * 0.5f;
    }

    IEnumerator fadeInFromBlackToOriginalBrightness()
    {
        float originalBrightness = ixriTroGeneralPostProcessScript._Brightness;

        // Brightness rises 1% per frame from 0.01, so an original of 1 is reached after about 463
        // frames. An original at or below 0.01 skips the loop.
        ixriTroGeneralPostProcessScript._Brightness = 0.01f;
        while (ixriTroGeneralPostProcessScript._Brightness < originalBrightness)
        {
            ixriTroGeneralPostProcessScript._Brightness = ixriTroGeneralPostProcessScript._Brightness * 1.01f;
            yield return null;
        }

        ixriTroGeneralPostProcessScript._Brightness = originalBrightness;
    }

    IEnumerator fadeInToOriginalVignette()
    {
        float originalVignette = ixriTroGeneralPostProcessScript._vignetteIntensity;

        // The value 100 is set here directly, outside the inspector's 0 to 10 range. At 0.95 per
        // frame, an original of 1 is reached in about 90 frames, and the post process scales the
        // value by 0.4 before sending it to the shader.
        ixriTroGeneralPostProcessScript._vignetteIntensity = 100;
        while (ixriTroGeneralPostProcessScript._vignetteIntensity > originalVignette)
        {
            ixriTroGeneralPostProcessScript._vignetteIntensity = ixriTroGeneralPostProcessScript._vignetteIntensity *0.95f;
            yield return null;
        }

        ixriTroGeneralPostProcessScript._vignetteIntensity = originalVignette;
    }
}
