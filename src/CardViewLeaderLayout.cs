/*
 * Sets up a leader card view. Initialization looks up the character, background and FX-root scene
 * objects and loads the leader FX prefab. Set hides the background after the base card setup has
 * run. AddFx forwards to the base only while the serialized useFX flag is on.
 */
using EvtaRel.Data;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

public class CardViewLeaderLayout : CardViewLayout
{
	public override CardViewType ViewType => CardViewType.Leader;

	public bool UseFX
	{
		get { return useFX; }
		set { useFX = value; }
	}

	[SerializeField]
	bool useFX = false;

	protected override void OnInitialize()
	{
		SceneObject<Image>("Character", out CharacterImage);
		SceneObject<ResizableImage>("Character", out CharacterResize);
		SceneObject<Image>("Background", out BackgroundImage);
		SceneObject<ResizableImage>("Background", out BackgroundResize);
		SceneObject<Transform>("FxRoot", out FxRoot);
		Asset("Prefabs/UI/Card/CARD_Leader_FX", ref FxPrefab);

		// Turns on crop-edge handling for the character image's RemapImage, which must sit on the
		// same object that was found as "Character".
		CharacterImage.GetComponent<RemapImage>().UseCropEdge = true;
	}

	public override void Set(CardData data, int level = 1, int aIPenaltyAddStatRatioAIPenalty = 0)
	{
		base.Set(data, level, aIPenaltyAddStatRatioAIPenalty);
		// This runs after base.Set, so the background ends up inactive whatever the base setup did
		// to it.
		BackgroundImage.gameObject.SetActive(false);
	}

	public override int AddFx(string path, BlendMode blendMode, Vector2 offset, Vector2 scale, float displacement, bool isAttached)
	{
		if( useFX)
		{
			return base.AddFx(path, blendMode, offset, scale, displacement, isAttached);
		}

		// With useFX off, no effect is added and -1 is returned instead of the base result.
		return -1;
	}
}
