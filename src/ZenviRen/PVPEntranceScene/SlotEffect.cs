/*
 * SlotEffect is an [Obsolete] module that binds the slot layer's children into its timeline and
 * dispatches a SlotEffectEnd message when it completes. Tier shows a player's rank badge in one of
 * two ways. One is the "RankPVP" object, whose text gets a one-based tier number. The other is the
 * "Arena" state selector, which gets an icon and a display name with the score. Which data
 * repository recognises the tier key decides which form is shown. Awake must run first, since
 * every initializer uses the children it caches.
 */
using System;
using System.Linq;
using Melvezo;
using IxmeZa;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;

namespace ZenviRen.PVPEntranceScene
{
	[Obsolete]
	public partial class SlotEffect : Module
	{
		/// <summary>
		/// Makes Initialize run its bindings once; Play refuses to run until it is set.
		/// </summary>
		private bool isInitialized;

		public void Initialize()
		{
			if (isInitialized)
			{
				return;
			}
			slotLayer = GameObjectEx.Find("SlotLayer/Slots");
			int childCount = slotLayer.transform.childCount;
			for (int i = 0; i < childCount; i++)
			{
				Transform child = slotLayer.transform.GetChild(i);
				// Child i is bound at index i + 1, leaving binding 0 as authored.
				directorHelper.SetGenericBinding(i + 1, child.gameObject);
			}
			slotLayer.SetActive(value: false);
			directorHelper.SetOnComplete(delegate
			{
				// Completion is reported as a dispatched message, not a direct call.
				new EntranceMessage.SlotEffectEnd().Dispatch(null);
			});
			isInitialized = true;
		}

		public void Play()
		{
			if (!isInitialized)
			{
				UnityEngine.Debug.LogError("SlotEffect 초기화 이전에 Play를 호출합니다");
				return;
			}
			else
			{
				slotLayer.SetActive(value: true);
				directorHelper.Play();
			}
		}
	}

	internal partial class Tier : MVUIPartBehaviour
	{
		/// <summary>
		/// The "Arena" selector, which shows an icon plus a name and score.
		/// </summary>
		private global::ZenviRen.UI.StateSelector.StateSelector_V3 challengeTierSelector;

	protected override void Awake()
		{
			base.Awake();
			challengeTierSelector = gameObject.FindChildByName<global::ZenviRen.UI.StateSelector.StateSelector_V3>("Arena");
			rankPVP = gameObject.FindChildByName("RankPVP");
		}

		public void InitializeChallenge(string tier, int score)
		{
			AdvancedArenaTierData advancedArenaTierData = AdvancedArenaDataRepository.GetTierData(tier);
			if (advancedArenaTierData == null)
			{
				// An unknown tier falls back to the first entry; LINQ First throws if the
				// repository is empty.
				advancedArenaTierData = AdvancedArenaDataRepository.GetAllTierData().First();
			}
			challengeTierSelector.SetActive(true);
			challengeTierSelector.Set(advancedArenaTierData.Icon);
			TextTranslator componentInChildren = challengeTierSelector.GetComponentInChildren<TextTranslator>();
			componentInChildren.SetStringFormatArgs(advancedArenaTierData.DisplayName, score);
			componentInChildren.ApplyTranslate();
		}

		public void InitializeRankPVP(string tier, int score)
		{
			// The PVP tier table is checked first; a key found in neither table leaves the badge
			// as it is.
			if (PVPTierDataRepository.Find(tier) != null)
			{
				InitializeArena(tier, score);
			}
			else if (CompetitiveArenaDataRepository.Find(tier) != null)
			{
				InitializeRankingArena(tier, score);
			}
		}

		private void InitializeArena(string tier, int score)
		{
			PVPTierData pVPTierData = PVPTierDataRepository.Find(tier);
			if (pVPTierData == null)
			{
				// Falls back to the entry found with key 0.
				pVPTierData = PVPTierDataRepository.Find(0);
			}
			challengeTierSelector.SetActive(false);
			rankPVP.SetActive(true);
			TextTranslator componentInChildren = rankPVP.GetComponentInChildren<TextTranslator>();
			// The index is shown one-based: Index 0 displays as 1. The score is not shown in this
			// form.
			componentInChildren.SetStringFormatArgs(pVPTierData.Index + 1);
			componentInChildren.ApplyTranslate();
		}

		private void InitializeRankingArena(string tier, int score)
		{
			CompetitiveArenaData competitiveArenaData = CompetitiveArenaDataRepository.Find(tier);
			if (competitiveArenaData == null)
			{
				competitiveArenaData = CompetitiveArenaDataRepository.Find(0);
			}
			// The numeric badge is hidden and the selector shows the icon, name and score.
			rankPVP.SetActive(false);
			challengeTierSelector.SetActive(true);
			challengeTierSelector.Set(competitiveArenaData.Icon);
			TextTranslator componentInChildren = challengeTierSelector.GetComponentInChildren<TextTranslator>();
			componentInChildren.SetStringFormatArgs(competitiveArenaData.DisplayName, score);
			componentInChildren.ApplyTranslate();
		}

		public void InitializeLabArena(string tier, int score)
		{
			PVPMainRuleLaboratoryData pVPMainRuleLaboratoryData = PVPMainRuleLaboratoryDataRepository.Find(tier);
			if (pVPMainRuleLaboratoryData == null)
			{
				pVPMainRuleLaboratoryData = PVPMainRuleLaboratoryDataRepository.Find(0);
			}
			// Lab-arena badges always use the selector form, with a Find(0) fallback for unknown
			// tiers.
			rankPVP.SetActive(false);
			challengeTierSelector.SetActive(true);
			challengeTierSelector.Set(pVPMainRuleLaboratoryData.Icon);
			TextTranslator componentInChildren = challengeTierSelector.GetComponentInChildren<TextTranslator>();
			componentInChildren.SetStringFormatArgs(pVPMainRuleLaboratoryData.DisplayName, score);
			componentInChildren.ApplyTranslate();
		}
	}
}
