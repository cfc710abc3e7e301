/*
 * Popup that lists leaders to choose from; the background and the cancel button both close it with
 * the cancel sound. Initialize publishes the current leader name to LeaderScrollItem before
 * filling the list, so entries can mark it. It also gives every entry Close as its OnSelect, opens
 * the popup and scrolls to the current leader.
 */
using ZenviRen.Data;
using ZenviRen.DeckEditor;
using ZenviRen.Sound;
using Melvezo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DeckEditor
{
	public class LeaderSelectPopup : BasePopup
	{
		[SceneObject("./Background")]
		private BackgroundTrigger bgTrigger;
		[SceneObject("./ScrollRect")]
		private MVScrollRect scrollRect;
		[SceneObject("./CancelButton")]
		private Button cancelButton;

		private string currentLeaderName;

		protected override void Awake()
		{
			base.Awake();

			bgTrigger.AddListener(() =>
			{
				Close();
				SoundModule.PlayUISound(UISound.Cancel);
			});
			cancelButton.onClick.AddListener(() =>
			{
				Close();
				SoundModule.PlayUISound(UISound.Cancel);
			});

			scrollRect.Init();
		}

		public void Initialize(DeckType deckType, string currentLeaderName, List<LeaderData> leaderDataList)
		{
			this.currentLeaderName = currentLeaderName;
			DeckEditor.LeaderScrollItem.currentLeaderName = currentLeaderName;

			scrollRect.SetData(leaderDataList.Select(data => new DeckEditor.LeaderScrollItemData()
			{
				DeckType = deckType,
				LeaderData = data,
				OnSelect = Close
			}).ToList());
			Open();

			// FindIndex yields -1 when the current leader is not in the list.
			scrollRect.MoveToItem(leaderDataList.FindIndex(leaderData => leaderData.Name == this.currentLeaderName));
		}
	}
}
