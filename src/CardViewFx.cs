/*
 * Drives one effect layer on a card: assigning Path loads a sprite and an optional mask from an
 * asset bundle, and the other properties pass straight through to the sibling ResizableImage and
 * UIEffect components. The Path value is split on directory separators, and its first two segments
 * are used as bundle name and asset name. Loading the sprite also records the image resolution,
 * which Scale uses to convert between layout units and the stored resize scale. Initialization
 * registers the component with its Dispatcher and GameSystem once, and OnDestroy undoes this.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenviRen.AssetBundle;
using EvtaRel.Data;
using Melvezo;

[ExecuteInEditMode]
public class CardViewFx : UIBehaviour, IDispatcherHolder
{
    public Dispatcher Dispatcher = new Dispatcher();

    private CardDataImageResolution imageResolution;
    private bool useExtended;

    [SceneObject("./")]
    private Image fxImage;
    [SceneObject("./")]
    private ResizableImage fxResize;
    [SceneObject("./")]
    private UIEffect effect;

    [NonSerialized]
    private bool isInitialized = false;

    private string path;
    private float displacement;

    public string Path
    {
        get { return path; }
        set
        {
            // Setting Path reloads both the sprite and the mask at once, so Path must hold at
            // least two separator-split segments.
            path = value;
            this.UpdateSprites();
        }
    }

    public BlendMode BlendMode
    {
        get { return effect.BlendMode; }
        set { effect.BlendMode = value; }
    }

    public Vector2 Offset
    {
        get { return this.fxResize.Offset; }
        set { this.fxResize.Offset = value; }
    }

    public Vector2 Scale
    {
        // The stored scale is kept relative to the loaded image's resolution: with ResolutionScale
        // 2, setting Scale to (1,1) stores (0.5,0.5), and reading it gives (1,1) again.
        get { return fxResize.Scale * imageResolution.ResolutionScale(); }
        set { fxResize.Scale = value / imageResolution.ResolutionScale(); }
    }

    public float Displacement
    {
        // An attached effect always reports zero displacement, but the assigned value is kept and
        // comes back once IsAttached is false.
        get { return IsAttached ? 0.0f : displacement; }
        set { displacement = value; }
    }

    public bool IsAttached { get; set; }

    public bool UseExtended
    {
        get { return useExtended; }
        set
        {
            // Only a real change reloads the mask, using the bundle and asset named by the current
            // Path, so Path must already be set.
            if (useExtended != value)
            {
                useExtended = value;

                string[] path = this.path.Split(Separator.DIRECTORY_SEPARATORS);
                this.UpdateMask(path[0], path[1]);
            }
        }
    }

    protected override void Awake()
    {
        this.Initialize();
    }

    protected override void OnEnable()
    {
        // Awake and OnEnable both call Initialize, and the isInitialized flag makes the second
        // call do nothing.
        Initialize();
    }

    protected override void OnDestroy()
    {
        // Unregisters only if this component actually registered, and only while GameSystem is
        // still up; the Dispatcher is cleaned up in every case.
        if (GameSystem.IsInitialized && isInitialized)
            GameSystem.UnregisterObject(this);

        Dispatcher.Cleanup();
    }

    public void Set(CardViewFxData fxData)
    {
        // Path is assigned first because loading it sets imageResolution, which the Scale setter
        // below divides by.
        this.Path             = fxData.Path;
        this.BlendMode        = fxData.BlendMode;
        this.Offset           = fxData.Offset;
        this.Scale            = fxData.Scale;
        this.Displacement     = fxData.Displacement;
        this.IsAttached       = fxData.IsAttached;
    }

    Dispatcher IDispatcherHolder.Dispatcher
    {
        get { return Dispatcher; }
    }

    protected void Initialize()
    {
        if (isInitialized)
            return;

        Dispatcher.RegisterMethods(this);
        GameSystem.RegisterObject(this);

        isInitialized = true;

        OnInitialize();
    }

    protected virtual void OnInitialize()
    {
    }

    private void UpdateSprites()
    {
        // Initialize is called here so that Path can be assigned before Awake has run, for example
        // right after instantiation.
        this.Initialize();

        string[] path = this.path.Split(Separator.DIRECTORY_SEPARATORS);
        fxImage.sprite = AssetBundleManager.LoadCardAsset<Sprite>(path[0], path[1], out imageResolution);
        this.UpdateMask(path[0], path[1]);
    }

    private void UpdateMask(string bundleName, string assetName)
    {
        // Only a MaskedImage takes a mask; other resize components skip mask loading.
        MaskedImage maskedImage = fxResize as MaskedImage;
        if (maskedImage != null)
        {
            Texture2D mask = AssetBundleManager.LoadCardAsset<Texture2D>(bundleName, assetName + "_mask");
            // The bundle's "<asset>_mask" texture comes first; the resource path is used only in
            // extended mode and only if that texture is missing.
            if (mask == null && this.UseExtended)
                mask = IxmeZa.BundleResources.Load<Texture2D>("Images/Card/{0}_mask".Format(assetName));

            // A null result is still assigned, which clears any mask left from an earlier path.
            maskedImage.AdditiveMaskTexture = mask;
        }
    }
}
