using UnityEngine;
/// <summary>
/// Name: IxriTroGeneralPostProcess
/// Ixritro's universal post processing effect
/// provide access to Tint, Brightness, Vignette(Quad version), Chromatic Aberration, and Grayscaling
/// 
/// feel free to add to this ever growing script
/// 
/// </summary>
[AddComponentMenu("IxriTro/Image Effects/IxriTroGeneralPostProcess")]
public sealed class IxriTroGeneralPostProcess : IxriTroPostProcessBase{
	//Un-exoposed public variables 

	//Shader uniform shader ID - faster set speed
	private int _tintColorShaderID;
	private int _BrightnessShaderID;
	private int _vignetteIntensityShaderID;
	private int _ChromaticAberrationIntensityShaderID;
	private int _ChromaticAberrationOffsetRGBShaderID;

	//GeneralPostProcess
	[Space(10)]
	[Header("GeneralPostProcess")]
	public Color _TintColor = Color.white;
	[Range(0f,10f)]
	public float _Brightness = 1f;
	[Range(0f,10f)]
	public float _vignetteIntensity = 1f;
	[Range(0f,10f)]
	public float _ChromaticAberrationIntensity = 1f;
	public Vector3 _ChromaticAberrationOffsetRGB = new Vector3(1f,1.1f,1.2f);
    [Range(0f, 2f)]
    public float randomChoromaticAberrationFlickCycleSpeed = 1f;
	public bool _Random_ChromaticAberrationFlicking = false;
	[Range (0f,1f)]
	public float _GrayScaleIntensity = 0f;
	private int _GrayScaleIntensityShaderID;

    public bool invertColor;

    public Shader targetShader;

    protected override Shader _finalRenderPostProcessShader
    {
        get
        {
            if (targetShader)
            {
                return targetShader;
            } else
            {
                return Shader.Find("IxriTro/PostProcess/IxriTroGeneralPostProcess");
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        setupShaderProtertiesToID();
    }

    protected override void OnPreRender()
    {
        base.OnPreRender();
        postProcessShaderUniformsUpdate();
    }
    
    private void setupShaderProtertiesToID()
    {
        _tintColorShaderID = Shader.PropertyToID("_Color");
        _vignetteIntensityShaderID = Shader.PropertyToID("_VignetteIntensity");
        _ChromaticAberrationIntensityShaderID = Shader.PropertyToID("_ChromaticAberrationIntensity");
        _ChromaticAberrationOffsetRGBShaderID = Shader.PropertyToID("_ChromaticAberrationOffsetRGB");
        _BrightnessShaderID = Shader.PropertyToID("_Brightness");
        _GrayScaleIntensityShaderID = Shader.PropertyToID("_GrayScaleIntensity");
        _distortXFrequencyShaderID = Shader.PropertyToID("_distortXFrequency");
        _distortXAmplitudeShaderID = Shader.PropertyToID("_distortXAmplitude");
        _distortXCycleAcrossYShaderID = Shader.PropertyToID("_distortXCycleAcrossY");
    }


    //update shader uniform
    private void postProcessShaderUniformsUpdate()
    {
        //GeneralPostProcess Effect
        _finalRenderPostProcessMaterial.SetColor(_tintColorShaderID,_TintColor);
        _finalRenderPostProcessMaterial.SetFloat(_BrightnessShaderID,_Brightness);
        _finalRenderPostProcessMaterial.SetFloat(_vignetteIntensityShaderID, _vignetteIntensity*0.4f);


        if (_ChromaticAberrationIntensity != 0f)
        {
            _finalRenderPostProcessMaterial.EnableKeyword("CHROMATICABERRATION_ON");
            _finalRenderPostProcessMaterial.SetFloat(_ChromaticAberrationIntensityShaderID ,_ChromaticAberrationIntensity*0.1f);
            _finalRenderPostProcessMaterial.SetVector(_ChromaticAberrationOffsetRGBShaderID, _ChromaticAberrationOffsetRGB);

			if(_Random_ChromaticAberrationFlicking)
			{
				CalculateRandomChoromaticAberrationFlickValue();
			}

        }
        else
        {
            _finalRenderPostProcessMaterial.DisableKeyword("CHROMATICABERRATION_ON");
        }

        if(_GrayScaleIntensity != 0f)
		{
			_finalRenderPostProcessMaterial.SetFloat(_GrayScaleIntensityShaderID,_GrayScaleIntensity );
			_finalRenderPostProcessMaterial.EnableKeyword("GRAYSCALE_ON");
		}   
		else{
			_finalRenderPostProcessMaterial.DisableKeyword("GRAYSCALE_ON");
		}

        _finalRenderPostProcessMaterial.SetFloat(_distortXAmplitudeShaderID, _distortXAmplitude);
        _finalRenderPostProcessMaterial.SetFloat(_distortXFrequencyShaderID, _distortXFrequency);
        _finalRenderPostProcessMaterial.SetFloat(_distortXCycleAcrossYShaderID, _distortXCycleAcrossY * 2 * Mathf.PI);

		if (invertColor) {
			_finalRenderPostProcessMaterial.EnableKeyword("INVERTCOLOR_ON");
		} else {
			_finalRenderPostProcessMaterial.DisableKeyword("INVERTCOLOR_ON");
		}
    }

    [Range(0f, 100f)]
    public float _distortXFrequency = 100;

    [Range(0f, 0.1f)]
    public float _distortXAmplitude = 0f;

    [Range(0f, 128f)]
    public float _distortXCycleAcrossY = 13;

    private int _distortXFrequencyShaderID;
    private int _distortXAmplitudeShaderID;
    private int _distortXCycleAcrossYShaderID;


	float R,G,B;
	void CalculateRandomChoromaticAberrationFlickValue()
	{
        float random = Mathf.Sin(Time.time * 7.75f * randomChoromaticAberrationFlickCycleSpeed) * Mathf.Sin(Time.time * 11.75f * randomChoromaticAberrationFlickCycleSpeed) * Mathf.Sin(Time.time * 25.5f * randomChoromaticAberrationFlickCycleSpeed);

		if(random <= 0.05f)
		{
			R = 0f;
			G = 0f;
			B = 0f;

			int random3 = UnityEngine.Random.Range(0,3);
			if(random3 == 0)
			{
				R = 1.0f;
			}
			else if(random3 == 1)
			{
				G = 1.0f;
			}
			else
			{
				B = 1.0f;
			}
		}

		Vector3 aberrationIntensity = new Vector3(R,G,B);
		aberrationIntensity = aberrationIntensity * random;

		_finalRenderPostProcessMaterial.SetVector(_ChromaticAberrationOffsetRGBShaderID,aberrationIntensity);
	}

    private int RandomSign
    {
        get
        {
            return (UnityEngine.Random.value > 0.5 ? 1 : -1);
        }
    }


	//This script is used to support the valid shader controller

	//Below is list and associated comment for each variable in this shader

	//_TintColor - tint the final screen render
	//_Brightness - FInal screen color output's color gamma
	//_vignetteIntensity - FInal screen render vignette intensity
	//_ChromaticAberrationIntensity - Final screen render chromatic aberration intensity
	//_ChromaticAberrationOffsetRGB - 3 float vector. Individually control the color channel offset for chromatic aberration effect
	//_Random_ChromaticAberrationFlicking - Randomly flick chromatic aberration's RGB offset
	//_GrayScaleIntensity - Final effect's color output GrayScale intensity

}
