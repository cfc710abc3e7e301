/*
 * Exposes the player's level, exp and activity point from the server user data, each 0 while no
 * user is loaded. It keeps a baseline level that is set on login, and each LevelUpPopupMessage
 * compares that baseline with the current level. On a change, it moves the baseline, asks
 * UnlockController for level-gated unlocks, and, when the feature is enabled, opens the level-up
 * popup and sends placement and tracking messages.
 */
namespace ZenviRen
{
    using System.Linq;
    using Melvezo;
    using static ZenviRen.Data.DB;
    using ZenviRen.Protocol;
    using ZenviRen.UI.Modal;
    using SELRINOR.Network;
    using ZenviRen.Sound;

    public class UserLevelDataModule : Module
    {
        [Injection] private ServerDataModule serverData;
        /// <summary>
        /// Baseline level; 0 until login sets it, and while it is 0 no level-up is reported.
        /// </summary>
        private int currentLevel;

        public int Level
        {
            get
            {
                var data = serverData.User;
                return data == null ? 0 : data.LevelAndExp.TryRead().level;
            }
        }

        public int Exp => serverData.User == null ? 0 : serverData.User.LevelAndExp.TryRead().exp;

        public int ActivityPoint
        {
            get
            {
                if (serverData.User != null)
                {
                    // The activity point is the progress of the "ExtraExp" reward row, or 0 when
                    // that row is missing.
                    ProgressRewardRow row = serverData.User.ProgressRewardRow.ReadByKey("ExtraExp");
                    return row == null ? 0 : row.progress;
                }
                return 0;
            }
        }

        public void InitCurrentLevel()
        {
            currentLevel = Level;
        }

        [Handler]
        private void Handler_LoginSuccess(LoginModule.LoginSuccessMessage msg)
        {
            InitCurrentLevel();
            TapjoyUnity.Tapjoy.SetUserLevel(Level);
        }
        /// <summary>
        /// Only reports whether the level changed; unlike the popup handler, it leaves the baseline
        /// alone.
        /// </summary>
        [Handler]
        private bool Handler(IsLevelUp msg)
        {
            if (currentLevel == 0) return false;
            if (currentLevel == Level) return false;
            else return true;
        }

        [Handler]
        private void Handler_UpdateUserData(LevelUpPopupMessage msg)
        {
            if (currentLevel == 0) return; // 레벨업이 처음 체크 되는 시점
            if (currentLevel == Level) return; // 한번 체크가 완료 된 이후 발생하는 시점
            // Moving the baseline before anything else means a repeated message for the same level
            // opens no second popup.
            currentLevel = Level;

            // 레벨업 보상 획득 컨텐츠 추출
            var unlockContents = default(Data.LevelUnlockContentData);
            var isLevelUpGetNewContentsQuery = new UnlockMessage.GetLevelUpUnlockMessage();

            // A failed query or an empty list leaves unlockContents at its default value.
            if (isLevelUpGetNewContentsQuery.Query() && isLevelUpGetNewContentsQuery.Message.Any())
            {
                unlockContents = new Data.LevelUnlockContentData(currentLevel, isLevelUpGetNewContentsQuery.Message);
            }

            if (FeatureMatrix.Get("LevelupPopup") == FeatureOption.Enable)
            {
                new ModalModule.OpenLevelUpPopupCall()
                {
                    Level = Level,
                    UnlockContents = unlockContents,
                    OnClickClose = msg.OnClickClose,
                    UseTopmostLayer = msg.UseTopmostLayer
                }.Dispatch();

                // Placement and tracking messages are sent only when the popup is actually opened.
                SendLevelupLogTabjoy(Level);
            }
        }

        private void SendLevelupLogTabjoy(int level)
        {
            string placementID = string.Empty;
            string logName = string.Empty;

            // Any multiple of 5 gets a placement, and multiples of 10 also get a tracking event:
            // 15 gives only "AccountLevel15", while 20 gives "AccountLevel20" and "Level 20".
            if(level % 10 == 0 || level % 5 == 0)
            {
                placementID = string.Format("AccountLevel{0}", level);
            }
            
            if(level % 10 == 0)
            {
                logName = string.Format("Level {0}", level);
            }

            if (string.IsNullOrEmpty(placementID) == false)
            {
                var message = new ToyModule.CreateTapjoyPlacement();
                message.placementID = placementID;
                message.Dispatch();
            }

            if (string.IsNullOrEmpty(logName) == false)
            {
                var message = new ToyModule.ZENMETIXTrackingEvent();
                message.eventName = logName;
                message.Dispatch();
            }
        }
    }
}
