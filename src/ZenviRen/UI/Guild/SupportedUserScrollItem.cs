/*
 * Scroll row for one supporter. It fills the name, level, leader card (shown at level 1) and
 * supported count from SupportedUserScrollData.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using Melvezo;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class SupportedUserScrollItem : ScrollItem
    {
        [SceneObject("./")]
        private StateSelector.StateSelector_V3 selector;

        [SceneObject("./CharacterName")]
        private Text userNameText;

        [SceneObject("./Text_LV")]
        private Text levelText;

        [SceneObject("./CARD_Leader")]
        private CardView cardView;

        [SceneObject("./Text_Support")]
        private Text supportedCardCountText;

        /// <summary>
        /// A scrollData of another type becomes null here and throws on the first field read.
        /// </summary>
        public override void SetData(IScrollItemData scrollData)
        {
            var data = scrollData as SupportedUserScrollData;
            userNameText.CheckDefaultFont().text = data.UserName;
            levelText.text = data.UserLevel.ToString();
            cardView.Set(CardDataRepository.GetCardData(data.LeaderCardName), 1, 0);
            supportedCardCountText.text = data.SupportedCardCount.ToString();
            // UserLevel 0 selects "NotFindUser", any other level "Default". The text fields are
            // filled either way.
            bool flag = data.UserLevel == 0;
            selector.Set((!flag) ? "Default" : "NotFindUser");
        }
    }
}
