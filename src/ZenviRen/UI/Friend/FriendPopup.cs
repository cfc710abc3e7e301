/*
 * Drives the friend popup: four tabs map through TAB_ORDER to friend list types, a tab change
 * dispatches RequestFriendList, and the FriendList message that arrives repopulates the scroll
 * view, the empty-state objects, the friend count and the random PvP entry. Awake wires the
 * buttons and decides random PvP availability; Initialize opens the popup on the Friend tab and
 * refreshes the received-request red dot. Closing by background or close button pops the state
 * history and closes, while the back button only pops history.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI.Tab;
using System;
using ZenviRen.Sound;
using ZenviRen.UI.Friend;
using ZenviRen.Localization;
using ZenviRen.UI.Modal;
using ZenviRen.ReddotIndicator;
using ZenviRen.UI;

namespace ZenviRen.UI.Friend
{
    public partial class FriendPopup : BasePopup
    {
        /// <summary>
        /// Tab index to list type: 0 Friend, 1 Received, 2 Send, 3 Recommend. SelectedTabUI reads
        /// it by index and the handlers find indices with FindIndex, so the order must match the
        /// TabUI toggles.
        /// </summary>
        readonly FriendListType[] TAB_ORDER = new FriendListType[] { FriendListType.Friend, FriendListType.Received, FriendListType.Send, FriendListType.Recommend };

        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;
        [SceneObject("./Frame/TabUI")]
        private TabUI tabUI;
        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect;
        [SceneObject("./ScrollRect/Viewport")]
        private Image viewport;
        [SceneObject("./RandomPVP/PlayButton")]
        private Button randomPVPButton;

        [SceneObject("./SearchButton")]
        private Button searchButton;
        [SceneObject("./AddButton")]
        private Button addButton;
        [SceneObject("./RefreshButton")]
        private Button refreshButton;
        [SceneObject("./CloseButton")]
        private Button closeButton;

		/// <summary>
		/// Set once in Awake, so an unlock that happens later is not picked up by this popup
		/// instance.
		/// </summary>
		private bool openRandomPVP = false;

        protected override void Awake()
        {
            base.Awake();

            //팝업 닫기
            bgTrigger.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Cancel);
                PopHistory();
                Close();
            });

            closeButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Cancel);
                PopHistory();
                Close();
            });

            //탭 유아이
            tabUI.onValueChange.AddListener(SelectedTabUI);

            //상단 버튼 3개
            searchButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, searchButton.gameObject);
                new ModalModule.OpenFriendSearchPopup().Dispatch();
            });
            addButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, addButton.gameObject);
                new ModalModule.OpenFriendRequestPopup().Dispatch();
            });
            refreshButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, refreshButton.gameObject);
                new FriendUIModule.RefreshList().Dispatch();
            });


            randomPVPButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, refreshButton.gameObject);
				new MVUIInputModule.MVUIClick().Dispatch("GoRandomPvp");
            });

            // Random PvP is shown when the unlock system reports itself unavailable, or when the
            // "Matching" progress query succeeds and reports it available.
            var query = new UnlockMessage.IsAvailableProgressQuery("Matching", false);
			openRandomPVP = !ZenviRen.Unlock.UnlockController.IsAvailableUnlcok() || (query.Query() && query.IsAvailable);
            // Back only pops history; unlike the background and close-button paths it does not
            // call Close here.
            OnBackButton = () =>
            {
                PopHistory();
            };

            scrollRect.Init();
        }

        /// <summary>
        /// The viewport starts clear and becomes white only when a FriendList handler run finishes
        /// filling it; the tab is set to Friend before the red dot update, the Tapjoy placement
        /// dispatch and Open.
        /// </summary>
        public void Initialize()
        {
            viewport.color = Color.clear;

            //처음부터 포커스를 갖게 해서 가장 먼저 유저친구 리스트를 접근하게 만든다.
            tabUI.SetIndex(TAB_ORDER.FindIndex(FriendListType.Friend), true);

            _UpdateIndicatorStatus();

            var createTapjoy = new ToyModule.CreateTapjoyPlacement();
            createTapjoy.placementID = "EnterFrined";
            createTapjoy.Dispatch();

            Open();
        }

        [Handler]
        private void OnHandler(FriendUIModule.FriendList msg)
        {
            // Cleared before the active check, so a message arriving while the popup is inactive
            // leaves the viewport hidden.
            viewport.color = Color.clear;
            if (!gameObject.activeSelf)
                return;


			// Selects the tab matching the delivered list type so the tab bar shows the list being
			// displayed.
			tabUI.SetIndex(TAB_ORDER.FindIndex(msg.CurrentType), true);
			scrollRect.SetData(msg.FriendScrollDataList);
			// All empty-state objects are hidden first so that only the one for the current type
			// can be turned on below.
			noFriends.SetActive(false);
			noReceive.SetActive(false);
			noSend.SetActive(false);
			randomPVP.SetActive(openRandomPVP && msg.CurrentType == FriendListType.Friend);

            if (msg.CurrentType == FriendListType.Friend)
            {
                countText.SetStringFormatArgs(msg.FriendScrollDataList.Count);
                countText.ApplyTranslate();
            }

            // The Recommend tab has no empty-state object, so an empty recommendation list shows
            // nothing extra.
            if (msg.FriendScrollDataList.Count == 0)
            {
                switch (msg.CurrentType)
                {
                    case FriendListType.Friend:
                        noFriends.SetActive(true);
                        break;
                    case FriendListType.Received:
                        noReceive.SetActive(true);
                        break;
                    case FriendListType.Send:
                        noSend.SetActive(true);
                        break;
                }
            }
            viewport.color = Color.white;
        }

        [Handler]
        private void OnHandler(FriendUIModule.SendFriendRequestComplete msg)
        {
            tabUI.SetIndex(TAB_ORDER.FindIndex(FriendListType.Send), true);
        }

        [Handler]
        private void UpdateIndicatorStatus(FriendUIModule.UpdateFriendReddotIndicaotr msg)
        {
            _UpdateIndicatorStatus();
        }

        /// <summary>
        /// Turns the Received tab toggle's status mark on or off from HasFriendRequestQuery and
        /// dispatches the Friend red-dot update; when the query fails the toggle is left as it is
        /// and IsIndicate is sent as false.
        /// </summary>
        private void _UpdateIndicatorStatus()
        {
            bool hasNewItem = false;

            var query = new HasFriendRequestQuery();
            if (query.Query())
            {
                var toggle = tabUI.GetToggleByIndex(TAB_ORDER.FindIndex(FriendListType.Received));
                var strStatus = query.HasFriendRequest == false ? ReddotIndicatorModule.NEW_MARK_OFF : ReddotIndicatorModule.NEW_MARK_ON;
                toggle.GetComponent<StatusSelector>().Set(strStatus);
                if (query.HasFriendRequest)
                    hasNewItem = true;
            }

            new ReddotMessage.UpdateIndicatorMessage()
            {
                Type = Data.IndicatorData.Friend,
                IsIndicate = hasNewItem
            }.Dispatch();
        }

        private void PopHistory()
        {
            new MVStateModule.PopHistory().Dispatch();
        }

        #region Event

        /// <summary>
        /// index comes from TabUI and must be 0 to 3 to address TAB_ORDER.
        /// </summary>
        private void SelectedTabUI(int index)
        {
            new FriendUIModule.RequestFriendList
            {
                FriendListType = TAB_ORDER[index]
            }.Dispatch();
        }
        #endregion
	}
}
