/*
 * Scroll list entry for one leader. SetData fills the name, HP, skill text, card art and a
 * Current/Default status. A click dispatches SelectLeader only for a leader other than the shared
 * current one, then runs the entry's OnSelect.
 */
using ZenviRen.Sound;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using UnityEngine;
using Melvezo;
using UnityEngine.UI;
using System;
using EvtaRel.Data;
using SELRINOR.Network;

namespace ZenviRen.UI.DeckEditor
{
	/// <summary>
	/// Per-item payload; OnSelect runs on every click, whether or not the leader changed.
	/// </summary>
	public class LeaderScrollItemData : IScrollItemData
	{
		public ZenviRen.DeckEditor.DeckType DeckType;
		public Data.LeaderData LeaderData;
		public Action OnSelect;
	}

	public class LeaderScrollItem : ScrollItem
	{
		[SceneObject("./")]
		private Button button;
		[SceneObject("./CARD_Leader")]
		private CardViewLayout leader;
		[SceneObject("./Select")]
		private StatusSelector statusSelector;
		[SceneObject("./LeaderName")]
		private Text leaderNameText;
		[SceneObject("./LeaderHpText")]
		private Text leaderHpText;
		[SceneObject("./SkillText")]
		private Text skillText;

		/// <summary>
		/// Static, so every item sees one value; LeaderSelectPopup.Initialize sets it before the
		/// items get data.
		/// </summary>
		public static string currentLeaderName;

		private LeaderScrollItemData scrollData;

		protected override void Awake()
		{
			base.Awake();
			this.button.onClick.AddListener(this.OnClick);
		}

		public override void SetData(IScrollItemData data)
		{
			// Data of any other type becomes null here, and the next line throws.
			this.scrollData = (data as LeaderScrollItemData);
			CardData cardData = CardDataRepository.GetCardData(scrollData.LeaderData.Name);
			string currentAliasKey = cardData.currentAliasKey;
			// For the player character a non-empty server user name wins; otherwise, and for every
			// other leader, the name is translated from the card's alias key.
			if (LeaderDataRepository.IsPlayerCharacterName(scrollData.LeaderData.Name))
			{
				ServerDataModule module = GameSystem.FindModule<ServerDataModule>();
				if(!StringExtMethod.IsNullOrEmpty(module.UserName))
				{
					FontManager.CheckDefaultFont(leaderNameText).text = module.UserName;
				}
				else {
					leaderNameText.SetTextTranslator(currentAliasKey, new object[0]);
				}
			}
			else
			{
				leaderNameText.SetTextTranslator(currentAliasKey, new object[0]);
			}
			var getLeaderHp = new DeckModule.GetLeaderHp(cardData.name, 0, scrollData.DeckType);
			getLeaderHp.Query();
			this.leaderHpText.text = getLeaderHp.HP.ToString();
			// Trigger values become the format arguments of the description key.
			string[] strArray = LeaderDataRepository.GetLeaderTriggerValue(this.scrollData.LeaderData.Name).ToArray();
			this.skillText.SetTextTranslator(this.scrollData.LeaderData.DescKey, strArray);
			this.leader.Set(cardData, 1);
			if (this.scrollData.LeaderData.Name == currentLeaderName)
			{
				this.statusSelector.Set("Current");
			}
			else
			{
				this.statusSelector.Set("Default");
			}
		}

		public string GetLeaderName()
		{
			// Empty string until SetData runs.
			if (scrollData != null)
				return scrollData.LeaderData.Name;
			else
				return String.Empty;
		}

		private void OnClick()
		{
			if (currentLeaderName != this.scrollData.LeaderData.Name)
			{
				var leaderSelected = new SelectLeader();
				leaderSelected.LeaderName = this.scrollData.LeaderData.Name;
				leaderSelected.Dispatch();
			}
			if (this.scrollData.OnSelect != null)
				this.scrollData.OnSelect();

			SoundModule.PlayUISound(UISound.Click, this.button.gameObject);
		}

		public class SelectLeader : MessageBase
		{
			public string LeaderName;
		}


	}
}
