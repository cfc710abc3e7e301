/*
 * Message types for the duel result screen, all deriving from Melvezo.MessageBase.
 * InitializeResultUI carries the data the screen is built from. The other three have no fields, so
 * the message type alone tells the receiver which action was chosen.
 */
namespace ZenviRen.UI.DeulResult
{
    public class DuelResultMessage
    {
        public class InitializeResultUI : Melvezo.MessageBase
        {
            public bool IsWin;
            public EvtaRel.Duel.DuelType DuelType;
            public ZenviRen.Data.StageDataBase StageDataBase;
            public ZenviRen.UI.PVP.ResultView.ShowResultView PVPData;
            public ZenviRen.DuelScene.DuelSceneParameter DuelScenePrarm;
            public string CharacterPortraitName;

            /// <summary>
            /// Mode-specific result payloads, whose types are nested in DuelResultUI.
            /// </summary>
            public UI.DeulResult.DuelResultUI.ChallengeResultData ChallengeResultData;
            public UI.DeulResult.DuelResultUI.InfinityResultData InfinityResultData;
        }

        /// <summary>
        /// Field-less message: the fact that it was sent is the whole signal.
        /// </summary>
        public class GoToMenu : Melvezo.MessageBase
        {
        }

        public class GoToNextGame : Melvezo.MessageBase
        {
        }

        public class RetryStage : Melvezo.MessageBase
        {
        }
    }
}
