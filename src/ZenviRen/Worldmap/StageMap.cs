/*
 * Shows one chapter page of the campaign world map. Initialize takes a stage group and fills in
 * the chapter title and location texts, the previous/next buttons, a scroll list of the chapter's
 * stages and the background image. The prev/next buttons do not change the page themselves. They
 * record a history entry and dispatch a ChangeChapter message with the adjacent page number, so
 * whatever handles that message rebuilds the map. FindStageItem maps a stage ID back to its scroll
 * item using the Data stored by Initialize.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI;
using Melvezo;
using IxmeZa;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenviRen.Worldmap
{
	public partial class StageMap : MonoBehaviour
	{
		/// <summary>
		/// Message carrying the page number that listeners should switch the map to.
		/// </summary>
		public class ChangeChapter : MessageBase
		{
			public int PageNo;

			public ChangeChapter()
			{
			}
		}
		public CampaignStageGroupData Data { get; private set; }

		private void Awake()
		{
			GameSystem.RegisterObject(this);

			scrollRect.Init();
			prevButton.onClick.AddListener(new UnityAction(OnPrevStageMapButtonClicked));
			nextButton.onClick.AddListener(new UnityAction(OnNextStageMapButtonClicked));
		}

		private void OnDestroy()
		{
			GameSystem.UnregisterObject(this);
		}

		public void Initialize(CampaignStageGroupData data)
		{
			this.Data = data;

			int pageNumber = data.ChapterNum;
			string localeKeyWorldLocation = data.WorldLocationKey;
			string localeKeyLocation = data.LocationKey;

			// SetTextData를 붉여줘야, 각 나라별로 폰트변경을 주게 됨
			chapterText.SetTextData(Language.English, FontEnum.BMDOHYEON);
			chapterText.SetTextData(Language.Korean, FontEnum.BMDOHYEON);
			chapterText.SetTextTranslator("Text/StageMap/ChanpterFormat", pageNumber);
			
			worldLocationText.SetTextTranslator(localeKeyWorldLocation);
			locationText.SetTextTranslator(localeKeyLocation);

			// Each button is usable only when the neighbouring page holds reachable stage data.
			prevButton.interactable = CampaignStageDataManager.IsReachableStageGroupData(data.Page - 1);
			nextButton.interactable = CampaignStageDataManager.IsReachableStageGroupData(data.Page + 1);

			List<IScrollItemData> list = new List<IScrollItemData>();
			Queue<CampaignStageData> queueList = new Queue<CampaignStageData>(data.Stages);
			int count = 0;
			int startPoint = -1;
			while (queueList.Count > 0)
			{
				CampaignStageData campaignStageData = queueList.Dequeue();
				list.Add(new StageInfoScrollData
				{
					StageData = campaignStageData
				});
				// When several stages are in the ToClear state, startPoint ends up as the index of
				// the last one.
				if(campaignStageData.ClearData.State == StageState.ToClear)
				{
					startPoint = count;
				}
				count++;
			}

			scrollRect.SetData<IScrollItemData>(list, 0f, 0);
			scrollRect.SetAlignCenter();
			// For example, with 5 stages and the ToClear stage at index 4, startPoint is 4 = count
			// - 1. Extra right padding of half the canvas width plus 34 is added so the last item
			// can scroll to the centre, and the view jumps to the end. An empty stage list also
			// matches, since -1 == 0 - 1.
			if (startPoint == count - 1)
			{
				var canvasRect = transform.root.GetComponentInChildren<Canvas>().GetComponent<RectTransform>().rect;
				var HorizontalLayout = scrollRect.content.GetComponent<HorizontalLayoutGroup>().padding;
				HorizontalLayout.right = (int)(canvasRect.width * 0.5f) + 34;
				scrollRect.horizontalNormalizedPosition = 1f;
			}

			var path = "Images/StageMap/" + data.BackgroundImage;
			var stageMapSprite = BundleResources.Load<Sprite>(path);
			stageBackground.sprite = stageMapSprite;
		}

		public GameObject FindStageItem(int stageNumber)
		{
			// The stage ID is turned into its index in Data.Stages, which is what
			// StageInfoScrollItem.Index is compared against. The method returns null when no
			// scroll item has that index.
			int index = Data.Stages.FindIndex(data => data.ID == stageNumber);
			ScrollItem scrollItem = scrollRect.GetItemList().Find(item =>
			{
				if (item is StageInfoScrollItem)
				{
					if (((StageInfoScrollItem)item).Index == index)
						return true;
				}
				return false;
			});

			if (scrollItem == null)
				return null;

			return scrollItem.gameObject;
		}

		private void OnPrevStageMapButtonClicked()
		{
			// The lambda reads Data.Page when it runs, not when it is built. A replay from history
			// therefore steps from whatever page is current at that moment.
			Action action = delegate
			{
				int pageNo = Data.Page - 1;

				ChangeChapter chapterChange = new ChangeChapter();
				chapterChange.PageNo = pageNo;
				chapterChange.Dispatch();
			};
			var his = new MVStateModule.AddHistory();
			his.Name = "Scroll";
			his.Action = action;
			his.Dispatch();
			action();

			SoundModule.PlayUISound(UISound.Click, prevButton.gameObject);
		}

		private void OnNextStageMapButtonClicked()
		{
			Action action = delegate
			{
				int pageNo = Data.Page + 1;

				ChangeChapter chapterChange = new ChangeChapter();
				chapterChange.PageNo = pageNo;
				chapterChange.Dispatch();
			};
			var his = new MVStateModule.AddHistory();
			his.Name = "Scroll";
			his.Action = action;
			his.Dispatch();
			action();

			SoundModule.PlayUISound(UISound.Click, nextButton.gameObject);
		}
	}
}
