/*
 * Plain illustration card view that binds the base class's character, background and FX fields to
 * named children and uses the illustration FX prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.AssetBundle;
using EvtaRel.Data;
using Melvezo;

public class CardViewIllustLayout : CardViewLayout
{
    public override CardViewType ViewType
    {
        get { return CardViewType.Illust; }
    }

    /// <summary>
    /// It uses the same prefab as the face layout, but it has no face pivot.
    /// </summary>
    protected override void OnInitialize()
    {
        this.SceneObject("Character",  out CharacterImage);
        this.SceneObject("Character",  out CharacterResize);
        this.SceneObject("Background", out BackgroundImage);
        this.SceneObject("Background", out BackgroundResize);
        this.SceneObject("FxRoot",     out FxRoot);
        this.Asset("Prefabs/UI/Card/CARD_Illust_FX", ref FxPrefab);
    }
}
