/*
 * Compact card layout that fills name, attack, life, cost, level, rarity, card type, warning band
 * and synergy icon from CardData. OnInitialize binds the base class's image references by child
 * name. Update shows the back side automatically whenever the card is turned away from the world
 * camera.
 */
using System;
using ZenviRen;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.UI;
using StateSelector = ZenviRen.UI.StateSelector;
using EvtaRel.Data;
using EvtaRel.Duel;
using Melvezo;
using DG.Tweening;
using DG.Tweening.Plugins;
using UnityEngine;
using UnityEngine.UI;
using static DG.Tweening.DOVirtual;

public class CardViewCompactLayout : CardViewLayout
{
    public override CardViewType ViewType => CardViewType.Compact;

    [SceneObject("./NameText")]
    private Text characterNameText = null;

    [SceneObject("./PowerText")]
    private Text powerText = null;

    [SceneObject("./LifeText")]
    private Text lifeText = null;

    [SceneObject("./CostText")]
    private Text costText = null;

    [SceneObject("./LevelText")]
    private Text levelText = null;

    [SceneObject("./CostInfo")]
    private Transform costGroup = null;
    [SceneObject("./InfoGroup")]
    private StatusSelector selector = null;

    [SceneObject("./Groups")]
    private Transform groups = null;

    [SceneObject("./Groups")]
    private StatusSelector raritySelector = null;

    [SceneObject("./Band")]
    private StateSelector.StateSelector_V3 bandSelector = null;

	[SceneObject("./SynergyIcon")] 
	private StateSelector.StateSelector_V3 synergyIconSelector = null; 
	
    private Vector3[] corners = new Vector3[4];
    private Camera worldCamera;
    private RectTransform rectTransform;
    private Tweener glowTween;

    public override bool IsBackSide
    {
	    get { return base.IsBackSide; }
	    // Hiding groups on the back side keeps the front-face rarity group from showing through.
	    set
	    {
		    base.IsBackSide = value;
			groups.SetActive(!value);
	    }
    }

    protected override void OnInitialize()
    {
        this.SceneObject("Character", out CharacterImage);
        this.SceneObject("Character", out CharacterResize);
        this.SceneObject("BG", out BackgroundImage);
        this.SceneObject("BG", out BackgroundResize);
        this.SceneObject("FxRoot", out FxRoot);
        this.SceneObject("BackSide", out BackSide);
        this.SceneObject("Shadow", out ShadowImage);
        this.SceneObject("Glow", out GlowImage);
        this.Asset("Prefabs/UI/Card/CARD_Compact_FX", ref FxPrefab);
    }

    protected override void Awake()
    {
	    base.Awake();
	    
	    rectTransform = (RectTransform)transform;
	    var canvas = transform.GetComponentInParent<Canvas>();
	    if (canvas)
		    worldCamera = canvas.worldCamera;
    }

    [UnityHandler]
    private void Update()
    {
	    // Without a canvas world camera there is no facing to test, so the side is left as is.
	    if (!worldCamera)
		    return;

	    rectTransform.GetWorldCorners(corners);
	    // The cross product of two corner-based edges gives the card's normal. The sign of its dot
	    // product with the camera's forward vector flips once the card turns past edge-on, and
	    // IsBackSide is written only when it actually changes.
	    var v1 = corners[1] - corners[0];
	    var v2 = corners[2] - corners[0];
			    
	    var normalVec = Vector3.Cross(v1, v2);
	    if (Vector3.Dot(worldCamera.transform.forward, normalVec) > 0)
	    {
		    if (IsBackSide)
			    return;
		    
		    IsBackSide = true;
	    }
	    else
	    {
		    if (!IsBackSide)
			    return;

		    IsBackSide = false;
	    }
    }

    public override void Set(CardData data, int level = 1, int aIPenaltyAddStatRatioAIPenalty = 0)
    {
	    // The base receives a penalty of 0, while the attack and life shown below use the caller's
	    // penalty.
	    base.Set(data, level, 0);

	    SetTranslate(characterNameText, data.currentAliasKey);
	    
	    var isCardType = CardTypeExt.IsCharacterCard(data.cardType);
	    // Attack and life apply only to character cards. Other card types hide them and clear
	    // their text.
	    powerText.SetActive(isCardType);
	    powerText.CheckDefaultFont().text = !isCardType
		    ? String.Empty
		    : DuelCalculator
			    .GetCharacterAttackByLevel(data.atk, CardLevelEnhanceDataRepository.EnhanceTable, level, data.rarity,
				    aIPenaltyAddStatRatioAIPenalty).ToString();
	    
	    lifeText.SetActive(isCardType);
	    lifeText.CheckDefaultFont().text = !isCardType
		    ? String.Empty
		    : DuelCalculator
			    .GetCharacterHpByLevel(data.hp, CardLevelEnhanceDataRepository.EnhanceTable, level, data.rarity,
				    aIPenaltyAddStatRatioAIPenalty).ToString();
	    // A cost of 0 or less hides the cost group, but its text is still updated.
	    costGroup.SetActive(data.cost > 0);
	    costText.CheckDefaultFont().text = data.cost.ToString();
	    levelText.CheckDefaultFont().text = level.ToString();

	    raritySelector.Set($"Rarity{data.rarity.Order}");
	    // Event cards use the "ActionCard" state. Every other type uses "CharacterCard".
	    selector.Set(data.cardType == CardType.EventCard ? "ActionCard" : "CharacterCard");

	    groups.SetActive(true);
	    
	    // A newly set card always starts face up, and Update flips it again if needed.
	    IsBackSide = false;

		SetWarningBand(data);
		SetSynergyIcon(data);
    }

    /// <summary>
    /// The glow tween is built only on the first call and loops forever as a yoyo, so glowDuration
    /// and glowEase from later calls are ignored. Each call jumps to syncTime and plays, which lets
    /// several cards pulse in phase.
    /// </summary>
    public override void SetFade(float glowDuration, Ease glowEase, float syncTime = 0f)
    {
	    if (glowTween == null)
		    glowTween = GlowImage.DOFade(0f, glowDuration).SetEase(glowEase).SetLoops(-1, LoopType.Yoyo);
	    
	    glowTween.Goto(syncTime, true);
    }

    private void SetWarningBand(CardData data)
	{
		// All bands are hidden first, so a reused view keeps no band from its previous card.
		bandSelector.Set("HideAllBands");
		if (data.CardTestArenaUnderConstruction)
		{
			bandSelector.Set("ShowBand_UnderConstruction");
		}
	}

	/// <summary>
	/// The icon is reset to "_Empty" first. Event cards, cards with no synergy team and team names
	/// missing from the switch all keep the empty state.
	/// </summary>
	private void SetSynergyIcon(CardData data)
	{
		synergyIconSelector.Set("_Empty");

		if (data.cardType == CardType.EventCard)
			return;
		
		var synergyTeam = SynergyDataRepository.GetSynergyTeam(data.name);
		if (synergyTeam == null)
			return;
				
		var synergy = synergyTeam.Name;
		if (synergy != null)
		{
			// Maps data team names to selector state names, which differ in spelling and case. For
			// example, "GuardiansOfGalaxy" becomes "GuardiansOfTheGalaxy".
			switch (synergy)
			{
				case "Avengers":
					synergyIconSelector.Set("Avengers");
					return;
				case "GuardiansOfGalaxy":
					synergyIconSelector.Set("GuardiansOfTheGalaxy");
					return;
				case "Defenders":
					synergyIconSelector.Set("Defenders");
					return;
				case "SHIELD":
					synergyIconSelector.Set("Shield");
					return;
				case "WAKANDA":
					synergyIconSelector.Set("Wakanda");
					return;
				case "Asgardians":
					synergyIconSelector.Set("Asgardians");
					return;
				case "MASTERS OF THE MYSTIC ARTS":
					synergyIconSelector.Set("MasterOfTheMysticArts");
					return;
				case "HYDRA":
					synergyIconSelector.Set("Hydra");
					return;
				case "SPIDER-VERSE":
					synergyIconSelector.Set("SpiderVerse");
					return;
				case "SPIDER-VERSE VILLAINS":
					synergyIconSelector.Set("SpiderUniversVillains");
					return;
				case "MovieCaptainMarvel":
                    synergyIconSelector.Set("MovieCaptainMarvel");
                    return;
			}
		}
		
		synergyIconSelector.Set("_Empty");
	}
}
