/*
 * Runs a single-shader post effect that adds bloom, saturation, noise and vignette in four passes
 * of one material. OnEnable checks hardware support and builds the material from postEffectShader
 * once; OnDisable destroys it. OnRenderImage packs all the settings into shader vectors and blurs
 * a half-size copy of the source through passes 0 to 2. Pass 3 then blends that blur, given as
 * _Bloom, with the full source into the destination.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof(Camera))]
public class FeistPostEffect : MonoBehaviour
{
	// Post-Process Shader
	public Shader postEffectShader;

	// Post-Process Material
	private Material postEffectMaterial = null;

	/// <summary>
	/// Effects, render textures and the ARGBHalf format are all required; a missing one turns the
	/// component off in OnEnable.
	/// </summary>
	public static bool CheckSupport ()
	{
		if (!SystemInfo.supportsImageEffects || !SystemInfo.supportsRenderTextures)
			return false;

		if (!SystemInfo.SupportsRenderTextureFormat (RenderTextureFormat.ARGBHalf))
			return false;

		return true;
	}

	protected void OnEnable ()
	{
		if (!CheckSupport ()) {
			enabled = false;
			return;
		}

		// The material is made only when none exists, so toggling the component reuses it until
		// OnDisable destroys it.
		if (postEffectMaterial == null) {
			if (postEffectShader == null || !postEffectShader.isSupported) {
				enabled = false;
				return;
			}

			postEffectMaterial = new Material (postEffectShader);
			// DontSaveInEditor keeps this runtime material out of the saved scene, because
			// ExecuteInEditMode also runs it in the editor.
			postEffectMaterial.hideFlags = HideFlags.DontSaveInEditor;
		}
	}

	protected void OnDisable ()
	{
		if (postEffectMaterial != null)
			DestroyImmediate (postEffectMaterial);
	}
	
	[CategoryAttribute("Bloom")]
    public float bloomIntensity = 3.75f;
	public float bloomBlurSize = 0.33f;
	public float bloomMix = 0.71f;
	
	[CategoryAttribute("Color")]
	public float saturation = 1.0f;
	
	[CategoryAttribute("Noise")]
	public Range noiseIntensity = new Range(0.1f, 0.2f);
	public float noiseSize = 1f;
	
	[CategoryAttribute("Vignette")]
	public float vignetteIntensity = 4.0f;
	public float vignetteInnerSize;
	public float vignetteFalloff = 2;
	
	public bool enableTweakMode = false;

	public Texture noiseTexture;
	
	protected void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
    	// Layout: x blur size, y bloom intensity plus one, z a noise strength drawn from
    	// noiseIntensity each frame, w vignette intensity.
    	postEffectMaterial.SetVector ("_Parameter", new Vector4 (bloomBlurSize, bloomIntensity + 1f, noiseIntensity.Random(), vignetteIntensity));
		postEffectMaterial.SetVector ("_Parameter2", new Vector4 (vignetteInnerSize, vignetteFalloff, bloomMix, saturation));
		postEffectMaterial.SetTexture ("_NoiseTex", noiseTexture);
		
		float oneOverNoiseSize = 1f/noiseSize;
		// Example: a 1024-wide source with a 256-wide noise texture and noiseSize 1 tiles the
		// noise four times across.
		postEffectMaterial.SetVector ("_NoiseOffsetScale", new Vector4 (
		    UnityEngine.Random.value, 
		    UnityEngine.Random.value,
		    ((float)source.width/(float)noiseTexture.width) * oneOverNoiseSize,
		    ((float)source.height/(float)noiseTexture.height) * oneOverNoiseSize));
		
		int w2 = source.width / 2;
		int h2 = source.height / 2;
		
		RenderTexture colorBloom = RenderTexture.GetTemporary (w2, h2, 0, source.format);
		colorBloom.filterMode = FilterMode.Bilinear;
		
		// Pass 0 writes the source into the half-size buffer; bilinear filtering smooths the
		// downsample.
		Graphics.Blit (source, colorBloom, postEffectMaterial, 0);
		
		RenderTexture bloomBlur = RenderTexture.GetTemporary (w2, h2, 0, source.format);
		bloomBlur.filterMode = FilterMode.Bilinear;
		
		Graphics.Blit (colorBloom, bloomBlur, postEffectMaterial, 1);
		
		RenderTexture.ReleaseTemporary (colorBloom);
		// The buffers are swapped rather than copied, so colorBloom always holds the latest blur
		// result.
		colorBloom = bloomBlur;
		bloomBlur = RenderTexture.GetTemporary (w2, h2, 0, source.format);
		bloomBlur.filterMode = FilterMode.Bilinear;
		
		Graphics.Blit (colorBloom, bloomBlur, postEffectMaterial, 2);
		
		RenderTexture.ReleaseTemporary (colorBloom);
		colorBloom = bloomBlur;
		// back buffer 2
		postEffectMaterial.SetTexture ("_Bloom", bloomBlur); 
		Graphics.Blit (source, destination, postEffectMaterial, 3);
		
		// colorBloom and bloomBlur now point to the same texture, so one release frees it.
		RenderTexture.ReleaseTemporary (colorBloom);
	}
}
