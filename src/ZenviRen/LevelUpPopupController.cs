/*
 * Shows the level-up modal: InitLevelUpPopup binds the scene fields, fills in the new level, the
 * unlocked contents and the confirm label, puts the canvas on the main camera, plays the level-up
 * sound and shows the bonus-HP group only when this level raised the leader's bonus HP. It then
 * sends level-based placement and tracking messages and sets the analytics user level. The confirm
 * handler hides the canvas and releases the bound fields, so InitLevelUpPopup must run again
 * before the popup is reused. The file also declares the message that asks for the popup and the
 * IsLevelUp query.
 */
namespace ZenviRen
{
    using Melvezo;
    using IxmeZa;
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using ZenviRen.Localization;

    [InjectionHelper.PrefabAttribute("Prefabs/UI/Modal/UserLevelUpInfo", "UserLevelUpInfoCanvas")]
    public partial class LevelUpPopupController : Module
    {
        [InjectionHelper.SceneObjectAttribute("UserLevelUpInfoCanvas/TopMessageGroup/LevelGroup/NumberText")]
        private Text levelText;
        [InjectionHelper.SceneObjectAttribute("UserLevelUpInfoCanvas/ConfirmButton/Button/Text")]
        private Text buttonConfirmText;
        [InjectionHelper.SceneObjectAttribute("UserLevelUpInfoCanvas/TopMessageGroup/BonusHpGroup/ValueText")]
        private Text totalHpText;
        [InjectionHelper.SceneObjectAttribute("UserLevelUpInfoCanvas/TopMessageGroup/BonusHpGroup/IncreaseText")]
        private Text bonusHpText;

        InjectionHelper injection = new InjectionHelper();

        public void InitLevelUpPopup(int level, Data.LevelUnlockContentData unlockContents)
        {
            // Binding has to happen first, because every Text field used below stays unset until
            // Fill resolves its scene path.
            injection.Fill(this);

            levelText.CheckDefaultFont().text = level.ToString();
            // 잠금해제 설정
            unlockContentsPanel.GetComponent<Assets.Scripts.UserLevelUp.UnlockContentsController>().InitContents(unlockContents);
            buttonConfirmText.CheckDefaultFont().text = Data.DB.LocalizationDataRepository.TranslateText("Text/LevelUpPopup/Button/ConfirmText");

            // Uses the main camera and a high sorting order, so the popup draws above canvases
            // with a lower order on that camera.
            Canvas canvas = levelUpInfoCanvas.GetComponent<Canvas>();
            canvas.worldCamera = Camera.main;
            canvas.sortingOrder = 500;
            Sound.SoundModule.PlaySoundGroup("UI_LevelUP");

            //레벨업에 따른 보너스 HP 표시 
            var leaderHPTable = Data.LevelBonusTableData.LevelBonusTable;

            // Bonus HP is the difference between this level's table entry and the previous level's
            // entry. For example, BonusHp 200 at level 5 and 100 at level 4 gives +100. Level 1
            // has no previous level, so it always counts as 0.
            int prevLv = level - 1;

            //해당 레벨에 보너스 HP가 발생하지 않은 경우 0
            int bonusHP = prevLv <= 0 ? 0 : leaderHPTable[level].BonusHp - leaderHPTable[prevLv].BonusHp;
            if (bonusHP > 0)
            {
                bonusHpPanel.SetActive(true);

                // The total is the LeaderHpDefault constant (1000 when it is not set) plus this
                // level's cumulative bonus, not plus the increase: 1000 + 200 shows "1200" next to
                // "+100".
                int bHP = leaderHPTable[level].BonusHp;
                int str = Data.DB.CommonConstants.GetOrDefault("LeaderHpDefault", 1000);
                totalHpText.CheckDefaultFont().text = (str + bHP).ToString();
                bonusHpText.CheckDefaultFont().text = "+" + bonusHP;
            }
            else
            {
                bonusHpPanel.SetActive(false);
            }

            SendLevelupLogTabjoy(level);
        }

        /// <summary>
        /// Hides the canvas before Clear, because Clear drops the bound references that the next
        /// InitLevelUpPopup call has to fill again.
        /// </summary>
        [Handler("UserLevelUpInfoCanvas/ConfirmButton")]
        public void OnClosePopup(MVUIInputModule.MVUIClick msg)
        {
            Sound.SoundModule.PlayUISound(Sound.UISound.Confirm);
            this.levelUpInfoCanvas.SetActive(false);
            this.injection.Clear(this);
        }

        private void SendLevelupLogTabjoy(int level)
        {
            string placementID = string.Empty;
            string logName = string.Empty;

            // Only the levels listed here dispatch a placement and/or a tracking event. Any other
            // level skips both dispatches and only updates the analytics user level.
            switch (level)
            {
                case 5:
                    logName = "Level 15";
                    break;
                case 10:
                    placementID = "AccountLevel10";
                    logName = "Level 10";
                    break;
                case 15:
                    placementID = "AccountLevel15";
                    break;
                case 20:
                    placementID = "AccountLevel20";
                    logName = "Level 20";
                    break;
                case 25:
                    placementID = "AccountLevel25";
                    break;
                case 30:
                    placementID = "AccountLevel30";
                    logName = "Level 30";
                    break;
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

            TapjoyUnity.Tapjoy.SetUserLevel(level);
        }
    }

    /// <summary>
    /// Dispatched to ask for the level-up popup. UserLevelDataModule passes both fields on to the
    /// popup-open call, so the close callback can chain further steps such as tutorials.
    /// </summary>
    public class LevelUpPopupMessage : MessageBase
    {
        // 팝업 닫기버튼 이벤트 --> 튜토리얼 연쇄처리용
        public System.Action OnClickClose;

        public bool UseTopmostLayer;
    }

    /// <summary>
    /// UserLevelDataModule answers this query by comparing its stored level with the current server
    /// level.
    /// </summary>
    public class IsLevelUp : Melvezo.QueryBase { }
}
