/*
 * Shows the player's PVP rank panel. It stays inactive until an Initialize message arrives, then
 * fills in the tier title, name, background sprite and trophy record markers. The rank button
 * dispatches ShowRankingArenaInfoUI. The tier-up reward button dispatches a modal message carrying
 * the tier name from the last Initialize message, which is still null if none has arrived.
 */
using System.Collections.Generic;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using ZenviRen.UI.StateSelector;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Rank
{
    public partial class RankPVPUI : MVUIPartBehaviour
    {
        public class Initialize : MessageBase
        {
            public string TierName;
            public int TierIndex;
            public string TierNameKey;
            public string BackgroundImage;
            public int CurrentTrophyCount;
            public int MaxTrophyCount;
        }
        
        public class ShowRankingArenaInfoUI: MessageBase
        {
        }
        
        [SceneObject("./Text_StageName")]
        private Text tierNameText;

        [SceneObject("./BackgroundImage")] 
        private Image backgroundImage;

        [SceneObject("./RecordGroup")]
        private Transform recordGroup;
        
        [SceneObject("./Button_Rank")]
        private Button rankButton;
        
        [SceneObject("./Button_UpgradeRewards")]
        private Button tierUpRewardButton;

        private List<StateSelector_V3> recordList;
        
        // 팝업용
        private string tierName;
        
        protected override void Awake()
        {
            base.Awake();

            recordList = new List<StateSelector_V3>(recordGroup.GetComponentsInChildren<StateSelector_V3>());
            // After reversing, index 0 is the last marker in hierarchy order, so markers are
            // switched on starting from that end.
            recordList.Reverse();

            rankButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click);
                new ShowRankingArenaInfoUI().Dispatch();
            });
            
            tierUpRewardButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click);
                var message = new ModalModule.OpenArenaTierUpRewardPopup();
                message.MyTier = tierName;
                message.Dispatch();
            });

            gameObject.SetActive(false);
        }

        [Handler]
        private void Handler(Initialize msg)
        {
            gameObject.SetActive(true);
            
            tierName = msg.TierName;
            
            // TierIndex is shown plus one, so index 0 displays as 1.
            tierTitleText.SetStringFormatArgs(msg.TierIndex + 1);
            tierTitleText.ApplyTranslate();
            tierNameText.SetTextTranslator(msg.TierNameKey);

            backgroundImage.sprite = BundleResources.Load<Sprite>(msg.BackgroundImage);

            // With 5 markers, MaxTrophyCount 3 and CurrentTrophyCount 1: marker 0 is Active,
            // markers 1-2 are Deactive, and markers 3-4 are hidden.
            for (int i = 0; i < recordList.Count; i++)
            {
                if (i < msg.MaxTrophyCount)
                {
                    recordList[i].SetActive(true);
                    recordList[i].Set(i >= msg.CurrentTrophyCount ? "Deactive" : "Active");
                }
                else
                {
                    recordList[i].SetActive(false);
                }
            }
        }
    }
}
