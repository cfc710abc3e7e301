/*
 * Gives a UI graphic a shared material that sets its blend mode and an optional gradient-ramped
 * grayscale. Property setters and the graphic's dirty-material callback both lead to SetMaterial,
 * which assigns a material from GetCachedMaterial. Materials are cached statically under a text
 * key built from blend mode, ramp color keys and strength, so components whose settings round the
 * same share one material. Ramp textures are cached the same way, and each cached material is a
 * clone of one template material built from the effect shader.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIEffect : UIBehaviour
{
    /// <summary>
    /// Entries are added and never removed in this class, so each distinct key keeps its material
    /// alive.
    /// </summary>
    static Dictionary<string, Material> materialCache = new Dictionary<string, Material>();
	static Dictionary<string, Texture2D> rampCache = new Dictionary<string, Texture2D>();
	/// <summary>
	/// Shared by GetKey and GetRampKey, so one key must be turned into a string before the builder
	/// is cleared for the next.
	/// </summary>
	static StringBuilder keyBuilder = new StringBuilder();
    /// <summary>
    /// Template cloned for every new cache entry; created once from the shader and marked DontSave.
    /// </summary>
    static Material cachedMaterial;

	[SerializeField]
	MaskableGraphic graphic;
    [SerializeField]
	EvtaRel.Data.BlendMode blendMode;
    [LineHeader("Grayscale")]
	[SerializeField]
    bool useGrayscale;
    [SerializeField]
	Gradient grayscaleRamp = new Gradient();
    [SerializeField, Range(0f, 1f)]
	float grayscaleStrength = 1f;

	public EvtaRel.Data.BlendMode BlendMode
    {
        get { return blendMode; }
        set
        {
            if (blendMode == value)
                return;

            blendMode = value;
            SetMaterial();
        }
    }
    public bool UseGrayscale
    {
        get { return useGrayscale; }
        set
        {
            useGrayscale = value;
            SetMaterial();
        }
    }
    public Gradient GrayscaleRamp
    {
        get { return grayscaleRamp; }
        set
        {
            grayscaleRamp = value;
            // Ramp and strength only enter the key when grayscale is on, so with grayscale off a
            // change skips the rebuild.
            if (useGrayscale)
                SetMaterial();
        }
    }
    public float GrayscaleStrength
    {
        get { return grayscaleStrength; }
        set
        {
            grayscaleStrength = Mathf.Clamp01(value);
            if (useGrayscale)
                SetMaterial();
        }
    }

	protected override void OnEnable()
	{
		base.OnEnable();
		
		InitGraphic();

		// Re-apply the effect material whenever the graphic marks its material dirty. SetMaterial
		// swaps this registration for its own, so one stands for OnDisable to remove.
		graphic.RegisterDirtyMaterialCallback(SetMaterial);
		SetMaterial();
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		graphic.UnregisterDirtyMaterialCallback(SetMaterial);
		// Clearing the material lets the graphic fall back to its default; the cached material
		// itself stays in the cache.
		graphic.material = null;
	}

	void InitGraphic()
	{
		// Re-fetches when the reference points at a graphic on another object, so the effect
		// drives the graphic on this component's own object.
		if (graphic == null || graphic.transform != transform)
			graphic = this.GetOrAddComponent<MaskableGraphic>();
	}

	void SetMaterial()
	{
		if (!graphic)
			InitGraphic();

		// Assigning the material and marking it dirty raise the dirty-material callback.
		// Unregistering first keeps SetMaterial from re-entering itself, and registering again
		// afterwards keeps it listening for later changes.
		graphic.UnregisterDirtyMaterialCallback(SetMaterial);

		graphic.material = GetCachedMaterial(blendMode, useGrayscale, grayscaleRamp, grayscaleStrength);
		GraphicEx.SetMaterialDirty(graphic);

		graphic.RegisterDirtyMaterialCallback(SetMaterial);
	}

	/// <summary>
	/// Strength is rounded to one decimal before keying, which limits the number of variants. For
	/// example, 0.74 becomes 7.4, rounds to 7 and gives 0.7, so it shares a material with 0.66. The
	/// rounded value is also what the material receives.
	/// </summary>
	static Material GetCachedMaterial(EvtaRel.Data.BlendMode blendMode, bool grayscale, Gradient ramp, float strength)
    {
        // convert key value
        strength = Mathf.Round(strength * 10f) / 10f;

        // ready key
        var key = GetKey(blendMode, grayscale, ramp, strength);

        // find cache
        Material material;
        if (materialCache.TryGetValue(key, out material))
            return material;

        // build cached material
        if (cachedMaterial == null)
        {
            var shader = BundleResources.Load<Shader>("Shaders/UI-Effect");
            // Without the shader no material is made and null is returned; the next call tries
            // loading it again.
            if (shader == null)
            {
                Debug.LogError("Shader not found - Shaders/UI-Effect");
                return null;
            }

            cachedMaterial = new Material(shader);
            cachedMaterial.hideFlags = HideFlags.DontSave;
        }

        // clone and setup
        material = Instantiate(cachedMaterial);
        // Settings go onto this entry's own clone, leaving the template and every other cached
        // material untouched.
        SetBlendMode(material, blendMode);
        if (grayscale)
            SetGrayscale(material, ramp, strength);

        // cache
        materialCache.Add(key, material);

        return material;
    }

	static void SetBlendMode(Material material, EvtaRel.Data.BlendMode blendMode)
    {
        UnityEngine.Rendering.BlendOp blendOp = UnityEngine.Rendering.BlendOp.Add;
        UnityEngine.Rendering.BlendMode src, dst;
        // Alpha factors stay One/One unless a case changes them, so Default, Screen and Lighten
        // keep them.
        UnityEngine.Rendering.BlendMode srcA = UnityEngine.Rendering.BlendMode.One,
            dstA = UnityEngine.Rendering.BlendMode.One;
        switch (blendMode)
        {
			case EvtaRel.Data.BlendMode.Default:
				src = UnityEngine.Rendering.BlendMode.One;
                dst = UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
                break;
			case EvtaRel.Data.BlendMode.Additive:
				src = UnityEngine.Rendering.BlendMode.One;
                dst = UnityEngine.Rendering.BlendMode.One;
                srcA = UnityEngine.Rendering.BlendMode.Zero;
                dstA = UnityEngine.Rendering.BlendMode.One;
                break;
			case EvtaRel.Data.BlendMode.Multiply:
				src = UnityEngine.Rendering.BlendMode.DstColor;
                dst = UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
                srcA = UnityEngine.Rendering.BlendMode.Zero;
                dstA = UnityEngine.Rendering.BlendMode.One;
                break;
			case EvtaRel.Data.BlendMode.Screen:
				src = UnityEngine.Rendering.BlendMode.OneMinusDstColor;
                dst = UnityEngine.Rendering.BlendMode.One;
                break;
			case EvtaRel.Data.BlendMode.Lighten:
                blendOp = UnityEngine.Rendering.BlendOp.Max;
                src = UnityEngine.Rendering.BlendMode.One;
                dst = UnityEngine.Rendering.BlendMode.One;
                break;
			default:
				throw new ArgumentOutOfRangeException("blendMode", blendMode, null);
        }

        material.SetInt("_BlendOp", (int) blendOp);
        material.SetInt("_SrcBlend", (int) src);
        material.SetInt("_DstBlend", (int) dst);
        material.SetInt("_SrcBlendA", (int) srcA);
        material.SetInt("_DstBlendA", (int) dstA);
    }

	static void SetGrayscale(Material material, Gradient ramp, float strength)
    {
        // null check
        if (ramp == null)
            return;

        // find cache
        var key = GetRampKey(ramp);
        Texture2D rampTex;
        if (!rampCache.TryGetValue(key, out rampTex))
        {
            // build cache
            rampTex = new Texture2D(256, 1, TextureFormat.RGB24, false);
            rampTex.hideFlags = HideFlags.DontSave;
            // Clamp keeps samples at the ends of the ramp from wrapping to the opposite edge.
            rampTex.wrapMode = TextureWrapMode.Clamp;
            var colors = rampTex.GetPixels();
            // With 256 pixels the divisor is 255, so pixel i samples the gradient at i/255: pixel
            // 0 reads time 0 and pixel 255 reads time 1.
            float div = colors.Length - 1f;
            for (int i = 0; i < colors.Length; i++)
                colors[i] = ramp.Evaluate(i / div);
            rampTex.SetPixels(colors);
            rampTex.Apply(false);

            // cache it
            rampCache.Add(key, rampTex);
        }

        // set params
        material.SetFloat("_UseUIGrayscale", 1f);
        material.EnableKeyword("UI_GRAYSCALE");
        material.SetTexture("_RampTex", rampTex);
        material.SetFloat("_GrayscaleStrength", strength);
    }

	static string GetKey(EvtaRel.Data.BlendMode mode, bool grayscale, Gradient ramp, float strength)
    {
        var rampKey = GetRampKey(ramp);
		
        // GetRampKey has already run, because it also clears keyBuilder. For example, Additive
        // with grayscale, a Blend ramp and strength 0.7 gives "Additive:Blend:0=...:1=...:0.7",
        // while without grayscale the key is just "Additive".
        keyBuilder.Length = 0;
        keyBuilder.Append(mode);
        if (grayscale)
        {
            // An empty ramp key is left out, so a null ramp gives the mode plus the strength.
            if (!rampKey.IsNullOrEmpty())
            {
                keyBuilder.Append(":");
                keyBuilder.Append(rampKey);
            }

            keyBuilder.Append(":");
            keyBuilder.Append(strength);
        }
        return keyBuilder.ToString();
    }
	static string GetRampKey(Gradient ramp)
    {
        if (ramp == null)
            return string.Empty;

        keyBuilder.Length = 0;
        keyBuilder.Append(ramp.mode);
        // Only the gradient mode and its color keys feed the key. Alpha keys do not, so gradients
        // that differ only in alpha share a key.
        for (int i = 0; i < ramp.colorKeys.Length; i++)
        {
            keyBuilder.Append(":");
            var key = ramp.colorKeys[i].time;
            // Times round to hundredths, so 0.337 and 0.343 both become 0.34 and share a key.
            key = Mathf.Round(key * 100f) / 100f;
            keyBuilder.Append(key);
            keyBuilder.Append("=");
            keyBuilder.Append(ramp.colorKeys[i].color);
        }
        return keyBuilder.ToString();
    }
}
