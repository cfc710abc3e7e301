/*
 * Renders one guild member row and opens that member's deck detail popup when the row's button is
 * clicked. SetData chooses a state by whether the row is empty, the viewer's own or another
 * member's. It then fills the card, name, level and support points and an online or offline label.
 * The offline label turns the time since the last logout into the largest fitting unit.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using ZenviRen.UI.StateSelector;
using EvtaRel.Data;
using Melvezo;
using System;
using SilvervineServerEngine;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class GuildMemberScrollItem : ScrollItem
    {
        [SceneObject("./")]
        private Button button;

        [SceneObject("./")]
        private StateSelector_V3 selector;

        [SceneObject("./ConnectSelector")]
        private StatusSelector connectSelector;

        [SceneObject("./CARD_Leader")]
        private CardView cardView;

        [SceneObject("./CharacterName")]
        private Text characterName;

        [SceneObject("./Text_LV")]
        private Text levelText;

        [SceneObject("./Text_Support")]
        private Text supportText;

        [SceneObject("./Text_Date")]
        private Text dateText;

        private GuildMemberScrollData data;



        public GuildMemberScrollItem() : base() { }

        protected override void Awake()
        {
            base.Awake();

            //이벤트
            button.onClick.AddListener(OnClick);
        }

        public override void SetData(IScrollItemData scrollData)
        {
            // Any data type other than GuildMemberScrollData makes the cast null and the next line
            // throw.
            data = scrollData as GuildMemberScrollData;

            // A row without a character name is treated as an empty slot and shows only the
            // EmptyInfo state.
            if (data.CharacterName.IsNullOrEmpty())
            {
                selector.Set("EmptyInfo");
                button.interactable = false;
            }
            else
            {
                selector.Set(!data.IsMyData ? "OpponentInfo" : "MyInfo");
                button.interactable = false;

                //카드
                if (!data.CharacterImg.IsNullOrEmpty())
                {
                    CardData cardData = CardDataRepository.GetCardData(data.CharacterImg);
                    if (cardData != null)
                        cardView.Set(cardData, 1);
                }

                //멤버 데이터
                FontManager.CheckDefaultFont(characterName).text = data.CharacterName;
                FontManager.CheckDefaultFont(levelText).text = data.Level.ToString();
                FontManager.CheckDefaultFont(supportText).text = data.SupportPoint.ToString();

                // An offline member must have LastLogoutTime set, since its Value is read without
                // a check.
                if (data.IsOnline)
                {
                    dateText.SetTextTranslator("Text/Guild/Connect/Online");
                    connectSelector.Set("Online");
                }
                else
                {
                    //연결 상태 텍스트
                    TimeSpan ts = DateTime.UtcNow - data.LastLogoutTime.Value.ToDateTime(Timezone.UTC);
                    // Days is the whole-day count, while Hours and Minutes are the leftover parts.
                    // A logout 2 days 5 hours ago shows the day text with 2, one 45 minutes ago
                    // falls through to the minute text with 45, and 30 days or more shows the
                    // month text with no number.
                    if (ts.Days >= 30)
                        dateText.SetTextTranslator("Text/Guild/Connect/OfflineMonth");
                    else if (ts.Days >= 1)
                        dateText.SetTextTranslator("Text/Guild/Connect/OfflineDay", ts.Days);
                    else if (ts.Hours >= 1)
                        dateText.SetTextTranslator("Text/Guild/Connect/OfflineHour", ts.Hours);
                    else
                        dateText.SetTextTranslator("Text/Guild/Connect/OfflineMinute", ts.Minutes);

                    connectSelector.Set("Offline");
                }
            }
        }

        //클릭
        private void OnClick()
        {
            new ModalModule.OpenOpponentDeckDetailViewPopup()
            {
                // The popup receives name, level and deck, not the UserID.
                UserName = data.CharacterName,
                UserLevel = data.Level,
                DeckInfo = data.DeckInfo
            }.Dispatch();
            SoundModule.PlayUISound(UISound.Click, button.gameObject);
        }
    }
}
