/*
 * Renders one join-request row from its data and turns its accept and reject buttons into guild
 * messages naming the applicant. SetData must run before either button is clicked, since both
 * handlers read the stored data.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using EvtaRel.Data;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class GuildJoinRequestScrollItem : ScrollItem
    {
        [SceneObject("./CARD_Leader")]
        private CardView cardView;

        [SceneObject("./CharacterName")]
        private Text nameText;

        [SceneObject("./Text_LV")]
        private Text levelText;

        [SceneObject("./GreetingsText")]
        private Text introduceText;

        [SceneObject("./ButtonAccept")]
        private Button acceptButton;

        [SceneObject("./ButtonReject")]
        private Button rejectButton;

        private GuildJoinRequestScrollData data;


        public GuildJoinRequestScrollItem() : base() { }

        protected override void Awake()
        {
            base.Awake();

            //이벤트
            acceptButton.onClick.AddListener(OnClick_AcceptButton);
            rejectButton.onClick.AddListener(OnClick_RejectButton);
        }

        public override void SetData(IScrollItemData scrollData)
        {
            // The cast yields null for any other data type, and the next line would then throw, so
            // only GuildJoinRequestScrollData may be passed.
            data = scrollData as GuildJoinRequestScrollData;
            // With no image name, or no card found for it, the card view is left as it was.
            if (!data.CharacterImg.IsNullOrEmpty())
            {
                CardData cardData = CardDataRepository.GetCardData(data.CharacterImg);
                if (cardData != null)
                    cardView.Set(cardData, 1);
            }
            FontManager.CheckDefaultFont(nameText).text = data.CharacterName;
            // Example: Level 12 shows as "Lv.12".
            FontManager.CheckDefaultFont(levelText).text = string.Format("Lv.{0}", data.Level);
            FontManager.CheckDefaultFont(introduceText).text = data.Introduce;
        }

        //클릭 함수
        private void OnClick_AcceptButton()
        {
            new GuildMessage.AcceptJoin()
            {
                // The applicant is identified by character name, not by UserID.
                UserName = data.CharacterName
            }.Dispatch();
        }

        private void OnClick_RejectButton()
        {
            new GuildMessage.RejectJoin()
            {
                UserName = data.CharacterName
            }.Dispatch();
        }
    }
}
