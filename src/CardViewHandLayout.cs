/*
 * Shows a card as it appears in the hand: name, description, power, life, cost, level, rarity,
 * type, logo, warning band and synergy icon are filled from CardData and the chosen level.
 * OnInitialize binds the base class's shared image, resize, FX root, back-side, shadow and glow
 * fields to named children and picks the hand FX prefab. Awake caches this card's RectTransform
 * and the camera of the enclosing Canvas, and each Update compares the card's facing with that
 * camera to switch between front and back. SetFade runs one looping glow fade that callers can
 * bring in step with each other by a shared time.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.UI;
using ZenviRen.UI.StateSelector;
using EvtaRel.Data;
using EvtaRel.Duel;
using DG.Tweening;
using Melvezo;


//
// Hand Card View
//
public class CardViewHandLayout : CardViewLayout
{
    [SceneObject("./NameText")]
    private Text characterNameText;
    [SceneObject("./DescriptionText")]
    private Text descriptionText;
    [SceneObject("./PowerText")]
    private Text powerText;
    [SceneObject("./LifeText")]
    private Text lifeText;
    [SceneObject("./LevelText")]
    private Text levelText;
    [SceneObject("./CostText")]
    private Text costText;
    [SceneObject("./CostInfo")]
    private Transform costGroup;
    [SceneObject("./InfoGroup")]
    private StatusSelector selector;

    [SceneObject("./Groups")]
    private Transform groups;
    [SceneObject("./Groups")]
    private StatusSelector raritySelector;

    [SceneObject("./Band")]
    private StateSelector_V3 bandSelector;
    [SceneObject("./SynergyIcon")]
    private StateSelector_V3 synergyIconSelector;

    private Camera worldCamera;
    private RectTransform rectTransform;
    private Vector3[] corners = new Vector3[4];

    private Tweener glowTween;

    public override CardViewType ViewType
    {
        get { return CardViewType.Hand; }
    }

    public override bool IsBackSide
    {
        // Showing the back side also hides the info groups, and showing the front shows them
        // again.
        get { return base.IsBackSide; }

        set
        {
            base.IsBackSide = value;
            groups.SetActive(!value);
        }
    }


    protected override void OnInitialize()
    {
        this.SceneObject("Character",  out CharacterImage);
        this.SceneObject("Character",  out CharacterResize);
        this.SceneObject("BG",         out BackgroundImage);
        this.SceneObject("BG",         out BackgroundResize);
        this.SceneObject("FxRoot",     out FxRoot);
        this.SceneObject("BackSide",   out BackSide);
        this.SceneObject("Shadow",     out ShadowImage);
        this.SceneObject("Glow",       out GlowImage);
        this.Asset("Prefabs/UI/Card/CARD_Hand_FX", ref FxPrefab);
    }

    protected override void Awake()
    {
        base.Awake();

        rectTransform = (RectTransform)base.transform;

        Canvas canvas = base.transform.GetComponentInParent<Canvas>();
        // Without a canvas camera there is no worldCamera, and Update never flips the card.
        if (canvas)
            worldCamera = canvas.worldCamera;
    }

    [UnityHandler]
    private void Update()
    {
        if (worldCamera)
        {
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so the cross
            // product below gives the card face's normal.
            rectTransform.GetWorldCorners(corners);

            Vector3 dirX = corners[1] - corners[0];
            Vector3 dirY = corners[2] - corners[0];
            Vector3 normal = Vector3.Cross(dirX, dirY);
            // For an unrotated card under a camera looking along +z, dirX is (0,1,0), dirY is
            // (1,1,0), the normal is (0,0,-1) and the dot is -1, so the front shows; turned 180
            // degrees the dot becomes positive and the back shows.
            bool isForward = 0 < Vector3.Dot(worldCamera.transform.forward, normal);

            if (isForward)
            {
                // IsBackSide is assigned only when it changes, so groups are not toggled every
                // frame.
                if (!IsBackSide)
                    IsBackSide = true;
            }
            else
            {
                if (IsBackSide)
                    IsBackSide = false;
            }
        }
    }

    public override void Set(CardData data, int level = 1, int aIPenaltyAddStatRatio = 0)
    {
        // The AI penalty ratio is not passed to the base; here it only affects the power and life
        // values computed below.
        base.Set(data, level);

        SetTranslate(characterNameText, data.currentAliasKey);

        // The description text is disabled while its content is rebuilt and enabled again once
        // done.
        this.descriptionText.enabled = false;
        if (LocalizationDataRepository.Contains(data.textKey))
        {
            // Per-level trigger values fill the localized description's format arguments.
            var values = ZenviRen.Data.TriggerDataRepository.GetTriggerValueByLevel(Data, level);

            SetTranslate(descriptionText, data.textKey, values.ToArray());
            // Cards whose trigger is not implemented get a marker appended to their description.
            if (!ZenviRen.Data.DB.TriggerDataRepository.IsImplemented(data.name))
                descriptionText.text += " (미구현)";

            selector.Set("On");
        }
        else
        {
            var font = FontManager.CheckDefaultFont(descriptionText);
            font.text = string.Empty;
            SetTranslate(descriptionText, string.Empty, null);

            selector.Set("Off");
        }
        this.descriptionText.enabled = true;

        bool isCharacter = Data.cardType.IsCharacterCard();
        powerText.SetActive(isCharacter);
        // Power and life are shown only for character cards, computed from the enhance table, the
        // level, the rarity and the AI penalty ratio.
        FontManager.CheckDefaultFont(powerText).text = isCharacter ? data.atk.GetCharacterAttackByLevel(CardLevelEnhanceDataRepository.EnhanceTable, level, data.rarity, aIPenaltyAddStatRatio).ToString() : string.Empty;

        lifeText.SetActive(isCharacter);
        FontManager.CheckDefaultFont(lifeText).text = isCharacter ? data.hp.GetCharacterHpByLevel(CardLevelEnhanceDataRepository.EnhanceTable, level, data.rarity, aIPenaltyAddStatRatio).ToString() : string.Empty;

        // The cost group is hidden when cost is zero or less, though the cost text is still
        // written.
        costGroup.SetActive(data.cost > 0);
        FontManager.CheckDefaultFont(costText).text = data.cost.ToString();
        FontManager.CheckDefaultFont(levelText).text = level.ToString();

        // The rarity state name is "Rarity" followed by the rarity's order, e.g. order 3 selects
        // "Rarity3".
        raritySelector.Set("Rarity" + data.rarity.Order);
        selector.Set(data.cardType == CardType.EventCard ? "ActionCard" : "CharacterCard");
        groups.SetActive(true);
        // The front face is forced here, but the next Update can turn the card to its back again
        // if it faces away from the camera.
        IsBackSide = false;

        SetMovieLogo(data);
        SetWarningBand(data);
        SetSynergyIcon(data);
    }

    public override void SetFade(float glowDuration, Ease glowEase, float syncTime = 0)
    {
        // The tween is built only once, so later calls keep the first duration and ease; it fades
        // the glow to zero and back without end.
        if (glowTween == null)
        {
            glowTween = GlowImage.DOFade(0, glowDuration)
                                     .SetEase(glowEase)
                                     .SetLoops(-1, LoopType.Yoyo);
        }

        // Jumping to syncTime and playing lets several cards given the same time pulse in step.
        glowTween.Goto(syncTime, true);
    }

    private void SetMovieLogo(CardData data)
    {
        // Set returns whether a state by that name exists; for an unknown logo all logos are
        // hidden instead.
        var isSelected = selector.Set("ShowLogo_" + data.MovieLogo);
        if (!isSelected)
            selector.Set("HideAllLogos");
    }

    private void SetWarningBand(CardData data)
    {
        // Bands are reset first so a reused view drops any earlier band.
        bandSelector.Set("HideAllBands");

        if (data.CardTestArenaUnderConstruction)
        {
            bandSelector.Set("ShowBand_UnderConstruction");
        }
    }

    private void SetSynergyIcon(CardData data)
    {
        // The icon is cleared first, so event cards, cards with no synergy team and unknown teams
        // all end up with no icon.
        synergyIconSelector.Set("_Empty");

        if (data.cardType == CardType.EventCard)
        {
            return;
        }

        var synergyData = SynergyDataRepository.GetSynergyTeam(data.name);
        if (synergyData == null)
        {
            return;
        }

        // Team names map to selector state names, which differ in case and spelling for some
        // teams.
        switch (synergyData.Name)
        {
            case "Avengers":
                this.synergyIconSelector.Set("Avengers");
                break;
            case "GuardiansOfGalaxy":
                this.synergyIconSelector.Set("GuardiansOfTheGalaxy");
                break;
            case "Defenders":
                this.synergyIconSelector.Set("Defenders");
                break;
            case "SHIELD":
                this.synergyIconSelector.Set("Shield");
                break;
            case "WAKANDA":
                this.synergyIconSelector.Set("Wakanda");
                break;
            case "Asgardians":
                this.synergyIconSelector.Set("Asgardians");
                break;
            case "MASTERS OF THE MYSTIC ARTS":
                this.synergyIconSelector.Set("MasterOfTheMysticArts");
                break;
            case "HYDRA":
                this.synergyIconSelector.Set("Hydra");
                break;
            case "SPIDER-VERSE":
                this.synergyIconSelector.Set("SpiderVerse");
                break;
            case "SPIDER-VERSE VILLAINS":
                this.synergyIconSelector.Set("SpiderUniversVillains");
                break;
            case "MovieCaptainMarvel":
                this.synergyIconSelector.Set("MovieCaptainMarvel");
                break;
            default:
                this.synergyIconSelector.Set("_Empty");
                break;
        }
    }
}
