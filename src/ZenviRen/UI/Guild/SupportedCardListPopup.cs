/*
 * Popup showing one card and the users who supported it. Show keeps it invisible for a frame, sets
 * the card view at level 1, totals the supported counts for the header and description, and fills
 * the scroll list before opening. Both the background and the confirm button close it.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using Melvezo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class SupportedCardListPopup : BasePopup
    {
        public class Show : MessageBase
        {
            public string CardName;
            public List<SupportedUserScrollData> SupportedUserDataList;
        }

        [SceneObject("./")]
        private CanvasGroup canvasGroup;

        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./CARD_Hand_RT")]
        private CardView cardView;

        [SceneObject("./Text_SupportCardNumber")]
        private Text supportedCountText;

        [SceneObject("./Text_Comment")]
        private Text descriptionText;

        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect;

        [SceneObject("./ConfirmButton")]
        private Button confirmButton;

        protected override void Awake()
        {
            base.Awake();
            bgTrigger.AddListener(Close);
            confirmButton.onClick.AddListener(Close);
            scrollRect.Init();
            gameObject.SetActive(value: false);
        }

        [Handler]
        private IEnumerator OnShow(Show msg)
        {
            canvasGroup.alpha = 0f;
            gameObject.SetActive(value: true);
            yield return null;
            cardView.Set(CardDataRepository.GetCardData(msg.CardName), 1, 0);
            // count is the number of supporting users, and num is the sum of their cards. For
            // example, users with 2, 1 and 4 cards give count 3, num 7 and the text "+7".
            int count = msg.SupportedUserDataList.Count;
            int num = 0;
            foreach (SupportedUserScrollData supportedUserData in msg.SupportedUserDataList)
            {
                num += supportedUserData.SupportedCardCount;
            }
            supportedCountText.CheckDefaultFont().text = "+" + num;
            // The translated description receives the user count and the card total as its
            // arguments.
            descriptionText.SetTextTranslator("Text/Guild/Popup/CardSupport/Description", count, num);
            scrollRect.SetData(msg.SupportedUserDataList);
            canvasGroup.alpha = 1f;
            Open();
        }
    }
}
