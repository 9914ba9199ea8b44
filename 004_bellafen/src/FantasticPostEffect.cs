/*
 * Builds a bloom, film-grain and vignette image effect on top of PostEffectsBase. OnEnable
 * validates the three shaders through CheckResources, which builds one material from each shader
 * and switches the component off when the platform is unsupported. Each frame, OnRenderImage
 * shrinks the source into a small HDR buffer with pass 2 of the screen-blend material. It then
 * blurs that buffer with repeated vertical and horizontal passes and blends it back over the
 * source into a full-size HDR buffer. A final grain-and-vignette pass writes the result to the
 * destination.
 */
using System;
using UnityEngine;

public class FantasticPostEffect : PostEffectsBase
{
	/// <summary>
	/// When true, the bloom buffer is half the source size; otherwise it is a quarter, reached in
	/// two halving steps.
	/// </summary>
	public bool halfRezBlur = false; // lower res for perf

	// Blur params:
	public Shader separableBlurShader = null;
	private Material separableBlurMaterial = null;

	// Bloom params:
	public Shader screenBlendShader;
	private Material screenBlend = null;

	// Vignette params:
	public Shader noiseVignetteShader;
	private Material noiseVignetteMaterial = null;
	
	public Texture grainTexture;

	public float bloomIntensity = 1.0f;
    public int bloomBlurIterations = 2;
    public float sepBlurSpread = 1.5f;
    public BloomScreenBlendMode screenBlendMode = BloomScreenBlendMode.Add;
    
    public float grainIntensityMin = 0.1f;
    public float grainIntensityMax = 0.2f;
    public float grainSize = 2.0f;
    
    public float intensity = 0.375f;
    

	public override void OnEnable()
	{
		// The component is switched off here when resources fail, so OnRenderImage never runs
		// without materials.
		if (!CheckResources()) 
		{
			enabled = false;
		}
	}

	public override bool CheckResources ()
	{
		CheckSupport (false);		
		// Each material is passed back in along with its shader, so the base class can reuse one
		// that already exists.
		screenBlend = CheckShaderAndCreateMaterial (screenBlendShader, screenBlend);
		separableBlurMaterial = CheckShaderAndCreateMaterial (separableBlurShader, separableBlurMaterial);
		noiseVignetteMaterial = CheckShaderAndCreateMaterial (noiseVignetteShader, noiseVignetteMaterial);

		if (!isSupported)
			ReportAutoDisable ();
		return isSupported;			
	}

    
    // The following code assumes a HDR + sRGB frambuffer format
    
	protected void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
        RenderTextureFormat format = RenderTextureFormat.DefaultHDR;
        RenderTexture finalTarget = RenderTexture.GetTemporary (source.width, source.height, 0, format);
  
        float widthOverHeight = (1.0f * source.width)/(1.0f * source.height);
        // Blur offsets are in UV units, so each unit of spread moves the sample by 1/512 of the
        // texture.
        float oneOverBaseSize = 1.0f/512.0f;
        

        // Example: a 1920x1080 source gives a 480x270 bloom buffer, or 960x540 when halfRezBlur is
        // set.
        int rtWidth = source.width / (halfRezBlur ? 2 : 4);
    	int rtHeight = source.height / (halfRezBlur ? 2 : 4);
    	RenderTexture halvedResColorSource = RenderTexture.GetTemporary (rtWidth, rtHeight, 0, format);
    
    	// for flicker filtering and to avoid thin stencil like structures
    	RenderTexture rtBlurY = RenderTexture.GetTemporary (rtWidth, rtHeight, 0, format);
    	if (halfRezBlur) Graphics.Blit (source, halvedResColorSource, screenBlend, 2);
    	else {
    		// In quarter mode, pass 2 first writes to a 960x540 buffer and then to 480x270, and
    		// the middle buffer is released at once.
    		RenderTexture halfResColorSource = RenderTexture.GetTemporary (source.width / 2, source.height / 2, 0, format);
    		Graphics.Blit (source, halfResColorSource, screenBlend, 2);
    		Graphics.Blit (halfResColorSource, halvedResColorSource, screenBlend, 2);
    		RenderTexture.ReleaseTemporary (halfResColorSource);
    	}
    
    	// progressively blur with increasing blur factor
    	
        if (bloomBlurIterations < 1) bloomBlurIterations = 1;
    	// Each iteration does a vertical blur into rtBlurY, then a horizontal blur back, so the
    	// result always ends in halvedResColorSource.
    	for(int it = 0; it < bloomBlurIterations; it++ )
    	{
    		// With sepBlurSpread 1.5, iterations 0, 1 and 2 give spreads of 1.5, 2.25 and 3.0, so
    		// the blur widens each pass.
    		float spreadForPass = (1.0f + (it * 0.5f)) * sepBlurSpread ;
    		
    		separableBlurMaterial.SetVector ("offsets", new Vector4 (0.0f, spreadForPass * oneOverBaseSize, 0.0f, 0.0f));
            Graphics.Blit (halvedResColorSource, rtBlurY, separableBlurMaterial);
    		
    		// The X offset is divided by the aspect ratio, so at 16:9 a spread of 1.5 becomes
    		// about 0.84 and the blur stays round on screen.
    		separableBlurMaterial.SetVector ("offsets", new Vector4 ((spreadForPass / widthOverHeight) * oneOverBaseSize, 0.0f, 0.0f, 0.0f));
    		Graphics.Blit (rtBlurY, halvedResColorSource, separableBlurMaterial);
    	}
    	
        screenBlend.SetFloat("_Intensity", bloomIntensity);
        screenBlend.SetTexture ("_ColorBuffer", source);
        // The pass index is the integer value of screenBlendMode, so enum values must match the
        // shader's pass order.
        Graphics.Blit (halvedResColorSource, finalTarget, screenBlend, (int) screenBlendMode); // backbuffer
    
    	RenderTexture.ReleaseTemporary (halvedResColorSource);
    	RenderTexture.ReleaseTemporary (rtBlurY);  
 	
	    noiseVignetteMaterial.SetTexture("_GrainTex", grainTexture);
	    // lower the grain size
        float oneOverGrainSize = 1.0f / grainSize;
	    // The random XY offset shifts the grain each frame; the scale tiles it, e.g. 1920 / 512 /
	    // 2 = 1.875 repeats across the width.
	    noiseVignetteMaterial.SetVector("_GrainOffsetScale", new Vector4(
            UnityEngine.Random.value,
            UnityEngine.Random.value,
            ((float) Screen.width / (float) grainTexture.width) * oneOverGrainSize,
            ((float) Screen.height / (float) grainTexture.height) * oneOverGrainSize));
	    noiseVignetteMaterial.SetFloat("_NoiseIntensity", UnityEngine.Random.Range(grainIntensityMin,grainIntensityMax));
	    noiseVignetteMaterial.SetFloat("_VignetteIntensity", intensity);

	    // The blended HDR buffer feeds the last pass and is released only after this blit.
	    Graphics.Blit (finalTarget, destination, noiseVignetteMaterial); 

    	RenderTexture.ReleaseTemporary (finalTarget);
	}
}
