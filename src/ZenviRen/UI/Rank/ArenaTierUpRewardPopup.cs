/*
 * Opens a scroll list with a row for every PVP tier except the first. It marks the row whose Name
 * equals the given tier and centres the scroll on it. Tapping the background closes it with the
 * cancel sound, and the confirm button closes it with the click sound.
 */
using System.Collections.Generic;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Rank
{
    public class ArenaTierUpRewardPopup : BasePopup
    {
        [SceneObject("./Background")] 
        private BackgroundTrigger bgTrigger;
        
        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect;
    
        [SceneObject("./ConfirmButton")]
        private Button confirmButton;
        
        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger);
            });

            confirmButton.onClick.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Click, confirmButton);
            });

            // Init runs once here so that each later Initialize only has to call SetData.
            scrollRect.Init();
        }

        public void Initialize(string myTier)
        {
            Open();
            
            var list = new List<ArenaTierUpRewardData>();
            
            var tierList = PVPTierDataRepository.GetAllValues();
            // The first tier from the repository gets no row.
            tierList.RemoveAt(0);
            foreach (var tier in tierList)
            {
                list.Add(new ArenaTierUpRewardData
                {
                    TierData = tier,
                    IsCurrent = tier.Name == myTier
                });
            }
            
            // FindIndex gives -1 when no tier name matches; Mathf.Max turns that into 0, so the
            // scroll then centres on the first row.
            var findIndex = list.FindIndex(scrollData => scrollData.IsCurrent);
            scrollRect.SetData(list, 0F);
            scrollRect.MoveToItem(Mathf.Max(0, findIndex), MVScrollRect.SnapPosition.Center);
        }
        
    }
}
