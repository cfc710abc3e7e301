using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using ZenviRen.UI;
using ZenviRen.UI.Shop;

public partial class RandomBoxIntroPresentation
{
    /// <summary>
    /// The pack's picture and the screen's dim, in the intro's canvas (screenResolution, the
    /// dim drawn at openingPresentationSortingOrder - 1).
    /// </summary>
    [SerializeField] private Vector2 randomBoxImageSize = new Vector2(400f, 400f);
    [SerializeField] private string screenDimGameObjectName = "RandomBoxScreenDim";
    [SerializeField] private int openingPresentationSortingOrder = 100;
    [SerializeField] private Vector2 screenResolution = new Vector2(720f, 1280f);
    [SerializeField] private Color dimColor = new Color(0f, 0f, 0f, 0.7f);

    /// <summary>
    /// The pack's shake: how far at most (times the picture's own offset) and for how long.
    /// </summary>
    [SerializeField] private float shakeMagnitude = 1f;
    [SerializeField] private float shakeDuration = 1f;

    [SerializeField] private string glowEffectPrefabPath = "Prefabs/Cutscene/RandomBox/Fx_RandomBox_UIGlow";
    [SerializeField] private string openBackEffectPrefabPath = "Prefabs/Cutscene/RandomBox/Fx_RandomBox_UIOpenBackStart";
    [SerializeField] private string openStartEffectPrefabPath = "Prefabs/Cutscene/RandomBox/Fx_RandomBox_UIOpenFrontStart";
    [SerializeField] private string auraEffectPrefabPath = "Prefabs/Cutscene/RandomBox/Fx_RandomBox_UIOpenFrontAura";
    [SerializeField] private string frontCurtainEffectPrefabPath = "Prefabs/Cutscene/RandomBox/Fx_RandomBox_OpenFrontCurtain";

    private bool isSetup;
    private List<Tween> tweenKeeper = new List<Tween>();
    private List<string> cardNames;
    private RandomBoxCardPackData randomBoxCardPackData;
    private Camera gameCamera;
    private RandomBoxCardPackImage cardPackImage;
    private ScreenDimImage screenDimImage;
}
