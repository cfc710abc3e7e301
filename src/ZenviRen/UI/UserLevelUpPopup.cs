/*
 * Level-up popup. Initialize writes the level, fills the unlock contents, plays the level-up sound
 * group and shows the HP bonus panel only when the bonus HP grew over the previous level, then
 * opens. Confirm plays a sound, dispatches CheckCall and closes quickly, and also runs any
 * callback Initialize added.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using System;
using ZenviRen.Localization;
using ZenviRen.Sound;
using EvtaRel;
using Melvezo;
using static ZenviRen.TutorialModule;
using UnityEngine;
using UnityEngine.UI;


namespace ZenviRen.UI
{
    public partial class UserLevelUpPopup : BasePopup
    {
        [SceneObject("./TopMessageGroup/LevelGroup/NumberText")]
        private Text   levelText;
        [SceneObject("./TopMessageGroup/BonusHpGroup/ValueText")]
        private Text totalHpText;
        [SceneObject("./TopMessageGroup/BonusHpGroup/IncreaseText")]
        private Text bonusHpText;

        [SceneObject("./ConfirmButton")]
        private Button    confirmButton;
        
        protected override void Awake()
        {
            base.Awake();

            // Added once in Awake, so this listener runs before any listener added by Initialize.
            confirmButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Confirm);

                new CheckCall().Dispatch();            
                
                QuickClose();
            });
        }

        public void Initialize(int level, LevelUnlockContentData unlockContents, Action onClickClose)
        {
            // Each Initialize call adds another listener and none are removed, so a reused popup
            // also calls earlier callbacks.
            if (onClickClose != null)
            {
                confirmButton.onClick.AddListener(() =>
                {
                    onClickClose();
                });
            }

            FontManager.CheckDefaultFont(levelText).text = level.ToString();
            
            this.unlockContents.InitContents(unlockContents);

            SoundModule.PlaySoundGroup("UI_LevelUP");
            
            var levelBonusTable = LevelBonusTableData.LevelBonusTable;
            var previousLevel = level - 1;
            // Level 1 or lower gives 0 and hides the panel. At level 5, with BonusHp 40 at level 4
            // and 60 at level 5, the gain is +20.
            var levelBonusPoint =
                previousLevel <= 0 ?
                    0 :
                    levelBonusTable[level].BonusHp - levelBonusTable[previousLevel].BonusHp;

            if (levelBonusPoint > 0)
            {
                bonusHpPanel.SetActive(true);
                var totalBonusPoint = levelBonusTable[level].BonusHp;
                // Falls back to 1000 when the constant is absent. In the example above, the total
                // shows 1000 + 60 = 1060.
                var leaderDefaultHp = DB.CommonConstants.GetOrDefault("LeaderHpDefault", 1000);
                
                FontManager.CheckDefaultFont(totalHpText).text = (leaderDefaultHp + totalBonusPoint).ToString();
                FontManager.CheckDefaultFont(bonusHpText).text = "+" + levelBonusPoint;
            }
            else
            {
                bonusHpPanel.SetActive(false);
            }
            
            Open();
        }
    }
}
