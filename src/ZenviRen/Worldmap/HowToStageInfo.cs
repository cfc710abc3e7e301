/*
 * Fills one row of the stage list. StageInfoScrollData carries a stage's data to SetData, which
 * picks the row's look from the stage's clear state, shows the opponent leader card when one is
 * set and writes the stage number. The row's button dispatches StartCampain with the stage ID that
 * was set most recently.
 */
namespace ZenviRen.Worldmap
{
    using UnityEngine;
    using UnityEngine.UI;
    using Melvezo;
    using ZenviRen.Data;
    using static ZenviRen.Data.DB;
    using ZenviRen.Localization;
    using ZenviRen.UI;
    using ZenviRen.UI.SpecialMission;
    using ZenviRen.Sound;

    public class StageInfoScrollData : IScrollItemData
    {
        public StageDataBase StageData;
    }

    public partial class StageInfoScrollItem : ScrollItem
    {
        public class StartCampain : MessageBase
        {
            public int StageID;
        }

        /// <summary>
        /// Resolved through paths relative to the item; presentation sits on the item itself.
        /// </summary>
        [SceneObject("./")] private StageInfoItemPresentation presentation;
        [SceneObject("./Button")] private Button button;

        [SceneObject("./CARD_Leader")] private CardView opponentLeader;
        [SceneObject("./StageNumberText")] private Text stageNumberText;
        [SceneObject("./Info/StageTitleText")] private Text infoStageTitleText;
        [SceneObject("./Info/StageDescriptionText")] private Text infoStageDescriptionText;

        private StageDataBase data;

        /// <summary>
        /// 0 until SetData has given the item a stage.
        /// </summary>
        public int StageNumber
        {
            get
            {
                if (data == null)
                    return 0;

                return data.Number;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // The listener is added once, in Awake, and reads data only at click time, so a
            // recycled item starts whichever stage was set last.
            button.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click);

                new StartCampain()
                {
                    StageID = this.data.ID,
                }.Dispatch();
            });
        }

        public override void SetData(IScrollItemData scrollData)
        {
            // Expects a StageInfoScrollData.
            data = (scrollData as StageInfoScrollData).StageData;

            switch (data.ClearData.State)
            {
                case StageState.Cleared:
                    presentation.Init_Cleared(StageDifficulty.Normal);
                    break;

                case StageState.NotCleared:
                    presentation.Init_NotCleared();
                    break;

                case StageState.ToClear:
                    // Only the stage to clear next shows the info panel, with its translated title
                    // and description, and only when info is set.
                    presentation.Init_ToClear(StageDifficulty.Normal);

                    if (info != null)
                    {
                        info.SetActive(true);

                        infoStageTitleText.SetTextTranslator(data.TitleKey);
                        infoStageDescriptionText.SetTextTranslator(data.CommentKey);
                    }
                    break;
            }

            // With no leader key, the card is hidden instead of keeping a card from earlier data.
            if (!data.OpponentLeader.IsNullOrEmpty())
            {
                var leaderData = CardDataRepository.GetCardData(data.OpponentLeader);
                opponentLeader.Set(leaderData);
                opponentLeader.SetActive(true);
            }
            else
            {
                //상대 게이지만있고 리더가 없다면 SE-2671
                opponentLeader.SetActive(false);
            }

            stageNumberText.CheckDefaultFont().text = data.Number.ToString();
        }
    }
}
