/*
 * Leader detail view: it wires the character, background and glow images, then after the shared
 * sprite setup writes the localized name and a description filled with the leader's trigger
 * values. No fx root or prefab is looked up here, so fx entries in view data are not instantiated.
 */
using UnityEngine;

namespace ZenviRen.UI
{
	public class CardViewLeaderDetailLayout : CardViewLayout
	{
		[Melvezo.SceneObject("./NameText")] UnityEngine.UI.Text characterNameText;
		[Melvezo.SceneObject("./DescriptionText")] UnityEngine.UI.Text descriptionText;

		//====================================================================================================
		// 프로퍼티
		//====================================================================================================

		public override EvtaRel.Data.CardViewType ViewType { get { return EvtaRel.Data.CardViewType.Leader; } }
		
		//====================================================================================================
		// 커스터마이징
		//====================================================================================================

		protected override void OnInitialize()
		{
			SceneObject("Character", out CharacterImage);
			SceneObject("Character", out CharacterResize);
			SceneObject("Background", out BackgroundImage);
			SceneObject("Background", out BackgroundResize);
			SceneObject("Glow", out GlowImage);
		}

		public override void Set(EvtaRel.Data.CardData data, int level = 1, int aIPenaltyAddStatRatioAIPenalty = 0)
		{
			base.Set(data, level);

			var leaderData = ZenviRen.Data.DB.LeaderDataRepository.Find(data.name);
			
			SetTranslate(characterNameText, data.currentAliasKey);
			// The text stays disabled while it is rewritten and is re-enabled after either branch.
			descriptionText.enabled = false;
			// The description is filled only when its key has a localization entry; otherwise the
			// text is cleared after the font check and an empty key is set.
			if (ZenviRen.Data.DB.LocalizationDataRepository.Contains(leaderData.DescKey))
			{
				var args = ZenviRen.Data.DB.LeaderDataRepository.GetLeaderTriggerValue(data.name).ToArray();
				SetTranslate(descriptionText, leaderData.DescKey, args);

				// A marker text is appended when the trigger behind this leader is not
				// implemented.
				if (ZenviRen.Data.DB.TriggerDataRepository.IsImplemented(data.name) == false)
					descriptionText.text += " (미구현)";
			}
			else
			{
				ZenviRen.Localization.FontManager.CheckDefaultFont(descriptionText).text = string.Empty;
				SetTranslate(descriptionText, string.Empty, null);
			}
			descriptionText.enabled = true;
		}
	}
}
