/*
 * Drives the detailed card face. Set fills the name, description, power, life, level, cost,
 * rarity, card type, logo, warning band and synergy icon from a CardData and a level, and switches
 * the background reflection material according to a graphics setting. Update compares the card's
 * world-space normal with the camera's forward vector each frame and flips IsBackSide, which also
 * shows or hides the Groups subtree. OnInitialize binds scene objects and stores the action
 * image's authored remap scale so that Set can rescale it. OnDespawn restores the stored
 * background material and destroys any effects under FxRoot. A click on the hit box opens the
 * character popup, unless the card is flagged as under construction.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using UnityEngine.EventSystems;
using ZenviRen.AssetBundle;
using EvtaRel.Duel;
using IxmeZa;
using DG.Tweening;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using ZenviRen.UI;
using ZenviRen.UI.StateSelector;
using static ZenviRen.UI.Modal.ModalModule;
using EvtaRel.Data;
using ZenviRen.Sound;
using ZenviRen;
using System;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.Localization;
using ZenviRen.CommonTools;

public class CardViewDetailLayout : CardViewLayout
{
    [SceneObject("./NameText")]
    Text characterNameText;

    [SceneObject("./DescriptionText")]
    Text descriptionText;

    [SceneObject("./PowerText")]
    Text powerText;

    [SceneObject("./LifeText")]
    Text lifeText;

    [SceneObject("./LevelText")]
    Text levelText;

    [SceneObject("./Cost")]
    Transform cost;

    [SceneObject("./CostText")]
    Text costText;

    [SceneObject("./InfoGroup")]
    StatusSelector selector;

    [SceneObject("./Groups")]
    Transform groups;

    /// <summary>
    /// Binds the same "./Groups" object as groups: here as a selector for rarity states, there as
    /// the Transform whose activity IsBackSide toggles.
    /// </summary>
    [SceneObject("./Groups")]
    StatusSelector raritySelector;

    [SceneObject("./Band")]
    StateSelector_V3 bandSelector;

    [SceneObject("./SynergyIcon")]
    StateSelector_V3 synergyIconSelector;



    /// <summary>
    /// Stays null when no parent Canvas is found or the canvas has no camera, and then Update does
    /// no flip test.
    /// </summary>
    Camera worldCamera;
    RectTransform rectTransform;
    /// <summary>
    /// Reused buffer for GetWorldCorners, so the per-frame face test allocates nothing.
    /// </summary>
    Vector3[] corners = new Vector3[4];

    /// <summary>
    /// Message type that pairs a card view with the card data it shows.
    /// </summary>
    public class Clicked : MessageBase
    {
        public CardView CardView;
        public CardData CardData;
    }

    public override CardViewType ViewType { get { return CardViewType.Detail; } }

    public override bool IsBackSide
    {
        get { return base.IsBackSide; }
        set
        {
            base.IsBackSide = value;
            // Showing the back hides every element under Groups (stats, rarity, lightning
            // effects), and showing the front brings them back.
            groups.SetActive(false == value);
        }
    }

    /// <summary>
    /// The action image's remap scale as authored, captured once in OnInitialize; it keeps (1,1) if
    /// there is no action image or RemapImage.
    /// </summary>
    Vector2 preservedActionCardRemapScale = new Vector2(1f, 1f);
    protected override void OnInitialize()
    {
        SceneObject("Character", out CharacterImage);
        SceneObject("Character", out CharacterResize);
        SceneObject("BG", out BackgroundImage);
        SceneObject("BG", out BackgroundResize);
        SceneObject("Action", out ActionImage);

        SceneObject("FxRoot", out FxRoot);
        SceneObject("BackSide", out BackSide);
        SceneObject("Shadow", out ShadowImage);
        SceneObject("Glow", out GlowImage);

        Asset("Prefabs/UI/Card/CARD_Detail_FX", ref FxPrefab);

        PreserveActionImageRemapScale();
    }

    /// <summary>
    /// Must run before the first Set, because Set divides this stored value on every call. Reading
    /// the live Scale instead would compound the division: with an authored 1.2 and a resolution
    /// scale of 1.5, the first Set gives 0.8 and a second would give 0.533 instead of 0.8 again.
    /// </summary>
    private void PreserveActionImageRemapScale()
    {
        // Action 이미지일 때 벗어나는 문제가 있어서 초기 preservedActionCardRemapScale 값을 저장해둬야 함
        if (ActionImage != null)
        {
            actionCardRemapImage = ActionImage.GetComponent<RemapImage>();
            if (actionCardRemapImage != null)
            {
                preservedActionCardRemapScale = actionCardRemapImage.Scale;
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Assumes the card sits in a UI hierarchy, where the transform is a RectTransform.
        rectTransform = (RectTransform)transform;

        Canvas canvas = transform.GetComponentInParent<Canvas>();
        if (canvas)
        {
            worldCamera = canvas.worldCamera;
        }
        GameSystem.RegisterObject(this);
    }

    protected override void OnDestroy()
    {
        if (GameSystem.IsInitialized)
        {
            GameSystem.UnregisterObject(this);
        }
    }

    [UnityHandler]
    void Update()
    {
        if (worldCamera)
        {
            rectTransform.GetWorldCorners(corners);
            // GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so v1 runs
            // up the card and v2 runs across its diagonal.
            Vector3 v1 = corners[1] - corners[0];
            Vector3 v2 = corners[2] - corners[0];
            // The cross product is the face normal. For a card facing a camera that looks along
            // +z, v1=(0,1,0) and v2=(1,1,0) give (0,0,-1), so the dot product is -1 and the front
            // shows. After a 180° turn the normal is +z and the back shows.
            Vector3 cross = Vector3.Cross(v1, v2);

            if (Vector3.Dot(worldCamera.transform.forward, cross) > 0)
            {
                // The early returns keep the IsBackSide setter, and its SetActive on Groups, from
                // running every frame.
                if (IsBackSide)
                    return;

                IsBackSide = true;
            }
            else
            {
                if (IsBackSide == false)
                    return;

                IsBackSide = false;
            }
        }
    }

    public bool IsRelativeCardPopup;
    [Handler("HitBox", Local = true)]
    void Handler(MVUIMessage.AssistClick msg)
    {
        // Cards under construction ignore the click entirely, with no popup and no sound.
        if (Data.CardTestArenaUnderConstruction)
        {
            return;
        }

        // IsRelativeCardPopup is a public field set by callers and passed through unchanged.
        new OpenAboutCharacter() { CardName = Data.name, IsRelativeCardPopup = IsRelativeCardPopup }.Dispatch();
        SoundModule.PlayUISound(UISound.Click);
    }

    RemapImage actionCardRemapImage;
    public override void Set(CardData data, int level = 1, int aIPenaltyAddStatRatio = 0)
    {
        // Only data and level go to the base; the AI penalty ratio affects only the power and life
        // values computed below.
        base.Set(data, level);

        // Action 이미지일 때 벗어나는 문제가 있어서 DetailCard만 예외처리로 보정해준다.
        // 원본 Scale value에서 static scale만 원복하여 보정해준다.
        if (actionCardRemapImage != null)
        {
            // Divides the authored scale by the current resolution scale, e.g. 1.2 / 1.5 = 0.8,
            // and always starts from the stored value rather than the live one.
            actionCardRemapImage.Scale = preservedActionCardRemapScale / ActionImageResolution.ResolutionScale();
        }

        SetTranslate(characterNameText, data.currentAliasKey);

        descriptionText.enabled = false;
        // With a localization entry, the level's trigger values fill the text's format arguments
        // and the info selector goes to "On". Otherwise the text is cleared and the selector goes
        // to "Off".
        if (LocalizationDataRepository.Contains(data.textKey) == true)
        {
            List<string> values = ZenviRen.Data.TriggerDataRepository.GetTriggerValueByLevel(Data, level);
            SetTranslate(descriptionText, data.textKey, values.ToArray());
            if (ZenviRen.Data.DB.TriggerDataRepository.IsImplemented(data.name) == false)
            {
                // Appends a marker when the trigger repository reports this card's trigger as not
                // implemented.
                descriptionText.text += " (미구현)";
            }
            selector.Set("On");
        }
        else
        {
            FontManager.CheckDefaultFont(descriptionText).text = string.Empty;
            SetTranslate(descriptionText, string.Empty);
            selector.Set("Off");
        }
        descriptionText.enabled = true;

        // Power and life appear only for character cards; other types get hidden, empty labels.
        // The numbers come from DuelCalculator using the enhancement table, level, rarity and AI
        // penalty ratio.
        var enablePower = data.cardType.IsCharacterCard();
        powerText.SetActive(enablePower);
        FontManager.CheckDefaultFont(powerText).text = enablePower ? DuelCalculator.GetCharacterAttackByLevel(data.atk, CardLevelEnhanceDataRepository.EnhanceTable, level, data.rarity, aIPenaltyAddStatRatio).ToString() : "";

        var enableLife = data.cardType.IsCharacterCard();
        lifeText.SetActive(enableLife);
        FontManager.CheckDefaultFont(lifeText).text = enableLife ? DuelCalculator.GetCharacterHpByLevel(data.hp, CardLevelEnhanceDataRepository.EnhanceTable, level, data.rarity, aIPenaltyAddStatRatio).ToString() : "";
        FontManager.CheckDefaultFont(levelText).text = level.ToString();

        FontManager.CheckDefaultFont(levelText).text = level.ToString();
        // A cost of zero hides the cost icon, but the text is still written.
        cost.SetActive(data.cost > 0);
        FontManager.CheckDefaultFont(costText).text = data.cost.ToString();

        FontManager.CheckDefaultFont(levelText).text = level.ToString();

        // The state name is built from the rarity order, e.g. order 3 selects "Rarity3".
        raritySelector.Set("Rarity" + data.rarity.Order);

        // Selects card type (CharacterCard, ActionCard)
        selector.Set(data.cardType == CardType.EventCard ? "ActionCard" : "CharacterCard");
        // Set always leaves the front face showing. If the card faces away, Update flips it again
        // on the next frame.
        groups.SetActive(true);
        IsBackSide = false;

        // effectSpawned is set here and never cleared in this file, so Set starts the looping
        // effects at most once per instance, and only while the config switch is on.
        if (GameSystem.IsConfigOn("SetDetailCardEffect") && effectSpawned == false)
        {
            effectSpawned = true;
            SetEffect();
        }

        // The first Set captures the authored background material, so it can be put back after
        // cards without reflection have set it to null.
        if (lastBgMaterial == null)
        {
            lastBgMaterial = BackgroundImage.material;
        }

        var value = GraphicsConfigValueExtMethod.GetValueBool(GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.CardViewDetailReflection));
        // Zero-cost cards never show the reflection, whatever the graphics setting says.
        bool showBgReflectEffect = data.cost == 0 ? false : value;
        if (showBgReflectEffect)
        {
            BackgroundImage.material = lastBgMaterial;
            BackgroundImage.GetComponent<UICardBGSpecularReflectionSupports>().enabled = true;
        }
        else
        {
            BackgroundImage.material = null;
            BackgroundImage.GetComponent<UICardBGSpecularReflectionSupports>().enabled = false;
        }

        SetMovieLogo(data);
        SetWarningBand(data);
        SetSynergyIcon(data);
    }

    Material lastBgMaterial;
    bool effectSpawned;
    [UnityHandler]
    void OnDespawn()
    {
        // fade material 문제 해결.
        if (lastBgMaterial != null)
        {
            // Restores the material and re-enables the reflection component even if the last Set
            // turned them off; the next Set decides again.
            BackgroundImage.material = lastBgMaterial;
            BackgroundImage.GetComponent<UICardBGSpecularReflectionSupports>().enabled = true;
        }

        while (FxRoot.childCount > 0)
        {
            Transform child = FxRoot.GetChild(0);
            // Detaching the child first makes childCount drop at once, so the loop ends no matter
            // when the object is actually destroyed.
            child.parent = null;
            child.gameObject.DestroySelf();
        }
    }

    Tweener glowTween;
    public override void SetFade(float glowDuration, Ease glowEase, float syncTime = 0f)
    {
        if (glowTween == null)
        {
            // Built once as an endless yoyo fade of the glow to zero alpha. Later calls ignore
            // duration and ease and only jump to syncTime, so several cards can share one phase.
            glowTween = GlowImage.DOFade(0, glowDuration).SetEase(glowEase).SetLoops(-1, LoopType.Yoyo);
        }
        glowTween.Goto(syncTime, true);
    }

    public void ChangeParameters(int? hp, int? attack)
    {
        // A null argument leaves that label unchanged. The values are written as given and are not
        // recomputed from level or rarity.
        if (hp.HasValue) FontManager.CheckDefaultFont(lifeText).text = hp.Value.ToString();
        if (attack.HasValue) FontManager.CheckDefaultFont(powerText).text = attack.Value.ToString();
    }

    public void HideCardText()
    {
        // Set re-enables the description and recomputes the power, life and cost visibility
        // afterwards.
        descriptionText.enabled = false;

        powerText.SetActive(false);
        lifeText.SetActive(false);
        levelText.SetActive(false);
        cost.SetActive(false);
    }

    public void SetEffect()
    {
        // Glow
        DirectorTool.PlayLoop(
            "Prefabs/FX/Fx_UI_DetailCard_Glow",
            transform,
            (GameObject obj) =>
            {
                // The glow is made first sibling under the card root so it draws behind the card.
                obj.transform.SetAsFirstSibling();
            }
        );


        // Lightning back
        var backHelper = DirectorTool.PlayLoop(
            "Prefabs/FX/Fx_UI_DetailCard_Lightning_Back",
            groups.transform,
             obj => {
                 // The back lightning goes right after BackGroup inside Groups, so it draws above
                 // the background group and below the groups after it.
                 int backIndex = groups.FindChildByName("BackGroup").GetSiblingIndex();
                 obj.transform.SetSiblingIndex(backIndex + 1);
             }
        );

        backHelper.SetOnComplete(() =>
        {
            // Each time a lightning pass finishes, its player resets and plays again after a
            // 5-second delay, which repeats forever.
            backHelper.Reset();
            DOVirtualEx.DelayedCallFix(5f, backHelper.Play);
        });

        var frontHelper = DirectorTool.PlayLoop(
            "Prefabs/FX/Fx_UI_DetailCard_Lightning_Front",
            groups.transform,
             obj => {
                 // The front lightning goes right after CharacterGroup, so it draws over the
                 // character art.
                 int backIndex = groups.FindChildByName("CharacterGroup").GetSiblingIndex();
                 obj.transform.SetSiblingIndex(backIndex + 1);
             }
        );
        
        frontHelper.SetOnComplete(() =>
        {
            frontHelper.Reset();
            DOVirtualEx.DelayedCallFix(5f, frontHelper.Play);
        });
    }

    public void HideWarningBand()
    {
        bandSelector.Set("HideAllBands");
        Debug.Log("껐음");
    }

    /// <summary>
    /// Odin inspector button for starting the effects by hand in the editor.
    /// </summary>
    [Button("Set Effect", ButtonSizes.Medium)]
    void SetEffectDebug()
    {
        SetEffect();
    }

    void SetMovieLogo(CardData data)
    {
        // Set returns false when no state is named after the logo, e.g. a MovieLogo of "X" needs
        // "ShowLogo_X"; in that case every logo is hidden.
        var successToSelect = selector.Set($"ShowLogo_{data.MovieLogo}");
        if (successToSelect == false)
        {
            selector.Set("HideAllLogos");
        }
    }

    void SetWarningBand(CardData data)
    {
        // Clearing first makes sure a reused view does not keep a band from earlier data.
        bandSelector.Set("HideAllBands");

        if (data.CardTestArenaUnderConstruction == true)
        {
            bandSelector.Set("ShowBand_UnderConstruction");
        }
    }

    void SetSynergyIcon(CardData data)
    {
        // Resetting to "_Empty" first means event cards, cards with no synergy team and unknown
        // team names all end with no icon.
        synergyIconSelector.Set("_Empty");
        if (data.cardType == CardType.EventCard)
        {
            return;
        }

        var synergy = SynergyDataRepository.GetSynergyTeam(data.name);
        if (synergy == null)
        {
            return;
        }

        // Maps synergy team names to selector state names, which do not always match the team text
        // exactly; any other name falls back to "_Empty".
        switch (synergy.Name)
        {
            case "Avengers":
                synergyIconSelector.Set("Avengers");
                break;
            case "GuardiansOfGalaxy":
                synergyIconSelector.Set("GuardiansOfTheGalaxy");
                break;
            case "Defenders":
                synergyIconSelector.Set("Defenders");
                break;
            case "SHIELD":
                synergyIconSelector.Set("Shield");
                break;
            case "WAKANDA":
                synergyIconSelector.Set("Wakanda");
                break;
            case "Asgardians":
                synergyIconSelector.Set("Asgardians");
                break;
            case "MASTERS OF THE MYSTIC ARTS":
                synergyIconSelector.Set("MasterOfTheMysticArts");
                break;
            case "HYDRA":
                synergyIconSelector.Set("Hydra");
                break;
            case "SPIDER-VERSE":
                synergyIconSelector.Set("SpiderVerse");
                break;
            case "SPIDER-VERSE VILLAINS":
                synergyIconSelector.Set("SpiderUniversVillains");
                break;
            case "MovieCaptainMarvel":
                synergyIconSelector.Set("MovieCaptainMarvel");
                break;
            default:
                synergyIconSelector.Set("_Empty");
                break;
        }
    }
}
