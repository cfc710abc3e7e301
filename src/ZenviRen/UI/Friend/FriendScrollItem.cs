/*
 * FriendScrollData carries one list row: its tab, cached user, online entry and friend type.
 * FriendScrollItem draws it. SetData keeps the data and picks one of three init paths by
 * FriendType. Each path sets the root state selector from the tab name, the card, the name and
 * level texts, the connection indicator and the guild fields. The button listeners are wired once
 * in Awake and read the current data when clicked, so a reused row acts on whatever was set last.
 * Every type can start a duel, but only User rows dispatch the delete, send, cancel, accept and
 * reject requests.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.UI.StateSelector;
using Melvezo;
using static Melvezo.GameSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenviRen.UI.Friend
{
    public class FriendScrollData : IScrollItemData
    {
        /// <summary>
        /// The enum's ToString names the selector state, so member names must match the selector's
        /// state names.
        /// </summary>
        public FriendListType FriendTab;

        public UserCacheItem UserCache;

        /// <summary>
        /// Null means the friend is offline; non-null with a status value means the friend is in
        /// battle.
        /// </summary>
        public OnlineFriend OnlineFriend;

        /// <summary>
        /// Chooses both the init path in SetData and which click handlers go past their type check.
        /// </summary>
        public FriendType FriendType;
    }

    public class FriendScrollItem : ScrollItem
    {
        [SceneObject("./")] private StateSelector_V3 selector;
        [SceneObject("./OnOffLine")] private StateSelector_V3 connectSelector;
        [SceneObject("./Text_Time")] private Text timeText;
        [SceneObject("./CARD_Leader")] private CardView cardView;
        [SceneObject("./CharacterName")] private Text characterNameText;
        [SceneObject("./Text_LV")] private Text levelText;
        [SceneObject("./Text_GuildName")] private Text guildNameText;
        [SceneObject("./GuildEmblem")] private Image guildEmblem;
        [SceneObject("./PlayButton")] private Button playButton;
        [SceneObject("./Button_X")] private Button deleteButton;
        [SceneObject("./FriendRequestButton")] private Button sendButton;
        [SceneObject("./CancleButton")] private Button cancelButton;
        [SceneObject("./AcceptButton")] private Button acceptButton;
        [SceneObject("./DeclineButton")] private Button declineButton;
        /// <summary>
        /// Replaced on every SetData; the click handlers read it at click time rather than
        /// capturing it.
        /// </summary>
        private FriendScrollData data;
        protected override void Awake()
        {
            base.Awake();

            playButton.onClick.AddListener(OnClickPlayButton);
            deleteButton.onClick.AddListener(OnClickedDeleteButton);
            sendButton.onClick.AddListener(OnClickedSendButton);
            cancelButton.onClick.AddListener(OnClickedCancelButton);
            acceptButton.onClick.AddListener(OnClickedAcceptButton);
            declineButton.onClick.AddListener(OnClickedDeclineButton);
        }

        public override void SetData(IScrollItemData scrollData)
        {
            // Expects a FriendScrollData; any other type leaves data null, and the switch below
            // then throws.
            data = scrollData as FriendScrollData;

            switch (data.FriendType)
            {
                case FriendType.User:
                    InitUser();
                    break;

                case FriendType.Ai:
                    InitAI();
                    break;

                case FriendType.Test:
                    InitTest();
                    break;

                // An undefined type only logs a warning, so the row keeps whatever the previous
                // data drew.
                default:
                    Debug.LogWarning($"정의되지 않은 FriendType 입니다. : {data.FriendType}");
                    break;
            }
        }

        private void InitUser()
        {
            // A row reused from the AI row gets its delete button back before the tab's state
            // applies.
            deleteButton.gameObject.SetActive(true);
            // For example, the Friend tab selects the state named "Friend".
            selector.Set(data.FriendTab.ToString());

            // The card changes only when a profile image is set and a card is found for it;
            // otherwise the row keeps its previous card.
            if (!data.UserCache.profileImage.IsNullOrEmpty())
            {
                var cardData = CardDataRepository.GetCardData(data.UserCache.profileImage);
                if (cardData != null)
                    cardView.Set(cardData, 1, 0);
            }

            timeText.CheckDefaultFont().text = string.Empty;
            characterNameText.CheckDefaultFont().text = data.UserCache.userName;
            // A level of 12 shows as "LV.12".
            levelText.CheckDefaultFont().text = string.Format("LV.{0}",data.UserCache.level);

            // Only the Friend tab uses online data; every other tab shows the row as online.
            if (data.FriendTab == FriendListType.Friend)
            {
                var onLine = data.OnlineFriend != null;
                var inBattle = data.OnlineFriend != null && data.OnlineFriend.status.HasValue;
                connectSelector.Set(onLine ? "Online" : "Offline");
                // Non-null with a null status gives Online with play enabled; a status value gives
                // Online with play disabled; null gives Offline with play disabled.
                playButton.interactable = onLine && !inBattle;
            }
            else
            {
                connectSelector.Set("Online");
            }

            // Shows the guild name only for guild members; the emblem is hidden in both branches.
            if(data.UserCache.isInGuild)
            {
                guildNameText.CheckDefaultFont().text = data.UserCache.guildName;
                guildEmblem.gameObject.SetActive(false);
            }
            else
            {
                guildNameText.CheckDefaultFont().text = string.Empty;
                guildEmblem.gameObject.SetActive(false);
            }

        }

        private void InitAI()
        {
            selector.Set(data.FriendTab.ToString());

            // The AI row always shows this fixed card; its name comes from translating the card's
            // alias key.
            var cardData = CardDataRepository.GetCardData("SHIELDTrainingHumanoid");
            if (cardData != null)
                cardView.Set(cardData, 1, 0);

            timeText.CheckDefaultFont().text = string.Empty;
            characterNameText.CheckDefaultFont().text = LocalizationDataRepository.TranslateText(cardData.currentAliasKey);
            // The level still comes from UserCache, so AI rows need a UserCache too.
            levelText.CheckDefaultFont().text = string.Format("LV.{0}",data.UserCache.level);
            connectSelector.Set("Online");
            guildNameText.CheckDefaultFont().text = string.Empty;
            guildEmblem.gameObject.SetActive(false);

            // Hides delete on AI rows; InitUser shows it again when the row is reused.
            deleteButton.gameObject.SetActive(false);
        }

        private void InitTest()
        {
            selector.Set(data.FriendTab.ToString());

            // Test rows use the "Dummy" card but take their name and level from UserCache.
            var cardData = CardDataRepository.GetCardData("Dummy");
            if (cardData != null)
                cardView.Set(cardData, 1, 0);

            timeText.CheckDefaultFont().text = string.Empty;
            characterNameText.CheckDefaultFont().text = data.UserCache.userName;
            levelText.CheckDefaultFont().text = string.Format("LV.{0}",data.UserCache.level);
            connectSelector.Set("Online");
            guildNameText.CheckDefaultFont().text = string.Empty;
            guildEmblem.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// The click sound plays before the request for every type. User rows ask for a duel with
        /// the user's id, AI rows use the tutorial practice stage, and Test rows use the stage id
        /// read from the "TestStageId" config key.
        /// </summary>
        private void OnClickPlayButton()
        {
            SoundModule.PlayUISound(UISound.Click, playButton.gameObject);

            switch (data.FriendType)
            {
                case FriendType.User:
                    var request = new FriendUIModule.FriendDuelRequest();
                    request.UserID = data.UserCache.userId;
                    request.Dispatch(null);
                    break;

                case FriendType.Ai:
                    var aiRequest = new FriendUIModule.AiDuelRequest();
                    aiRequest.stageId = JoinBattleLineModule.TUTORIAL_AI_PRACTICE_ID;
                    aiRequest.Dispatch(null);
                    break;

                case FriendType.Test:
                    var TestRequest = new FriendUIModule.AiDuelRequest();
                    TestRequest.stageId = Config.GetInt("TestStageId");
                    TestRequest.Dispatch(null);
                    break;
            }
        }

        private void OnClickedDeleteButton()
        {
            SoundModule.PlayUISound(UISound.Click, deleteButton.gameObject);

            // The sound still plays for non-User rows, but nothing is sent.
            if (data.FriendType != FriendType.User)
                return;

            var request = new FriendUIModule.DeleteFriendRequest();
            // Friend requests name the target by user name, while duel requests use the user id.
            request.FriendName = data.UserCache.userName;
            request.Dispatch(null);
        }

        private void OnClickedSendButton()
        {
            SoundModule.PlayUISound(UISound.Click, sendButton.gameObject);

            if (data.FriendType != FriendType.User)
                return;

            var request = new FriendUIModule.SendFriendRequest();
            request.FriendName = data.UserCache.userName;
            request.Dispatch(null);
        }

        private void OnClickedCancelButton()
        {
            SoundModule.PlayUISound(UISound.Cancel, cancelButton.gameObject);

            if (data.FriendType != FriendType.User)
                return;

            // Cancels a request this player sent, addressed by user name.
            var request = new FriendUIModule.CancelFriendRequest();
            request.FriendName = data.UserCache.userName;
            request.Dispatch(null);
        }

        private void OnClickedAcceptButton()
        {
            // Accept uses the confirm sound, while cancel and decline use the cancel sound.
            SoundModule.PlayUISound(UISound.Confirm, acceptButton.gameObject);


            if (data.FriendType != FriendType.User)
                return;

            var request = new FriendUIModule.AcceptFriendRequest();
            request.FriendName = data.UserCache.userName;
            request.Dispatch(null);
        }

        private void OnClickedDeclineButton()
        {
            SoundModule.PlayUISound(UISound.Cancel, declineButton.gameObject);

            if (data.FriendType != FriendType.User)
                return;

            // Declining sends a reject request, addressed by user name.
            var request = new FriendUIModule.RejectFriendRequest();
            request.FriendName = data.UserCache.userName;
            request.Dispatch(null);
        }

    }
}
