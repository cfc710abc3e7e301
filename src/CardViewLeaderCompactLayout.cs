/*
 * Compact leader card view: it finds its character, background, fx root and back side under fixed
 * child names, loads the compact fx prefab, and after the shared sprite setup writes the localized
 * alias name and shows the front face.
 */
using UnityEngine;

public class CardViewLeaderCompactLayout : CardViewLayout
{
	[Melvezo.SceneObject("./NameText")] UnityEngine.UI.Text characterNameText;
	
	//====================================================================================================
	// 프로퍼티
	//====================================================================================================

	public override EvtaRel.Data.CardViewType ViewType { get { return EvtaRel.Data.CardViewType.Compact; } }

	//====================================================================================================
	// 커스터마이징
	//====================================================================================================

	protected override void OnInitialize()
	{
		// No ActionImage is looked up here, so event cards fall back to showing the character
		// image as the action art.
		SceneObject("Character", out CharacterImage);
		SceneObject("Character", out CharacterResize);
		SceneObject("BG", out BackgroundImage);
		SceneObject("BG", out BackgroundResize);
		SceneObject("FxRoot", out FxRoot);
		SceneObject("BackSide", out BackSide);
		Asset("Prefabs/UI/Card/CARD_Compact_FX", ref FxPrefab);
	}

	public override void Set(EvtaRel.Data.CardData data, int level = 1, int aIPenaltyAddStatRatioAIPenalty = 0)
	{
		base.Set(data, level);
		SetTranslate(characterNameText, data.currentAliasKey);
		// Every Set turns the card face up again.
		IsBackSide = false;
	}
}
