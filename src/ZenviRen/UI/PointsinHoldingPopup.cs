/*
 * Popup listing gem and gold holdings, split into purchased and free amounts with their totals;
 * Initialize fills the six labels and then opens it.
 */
using ZenviRen.Localization;
using ZenviRen.Sound;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public class PointsinHoldingPopup : BasePopup
    {
        #region ObjectLink
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger = null;
        [SceneObject("./Text_TotalGem")]
        private Text totalGemText = null;
        [SceneObject("./Text_BuyGem")]
        private Text buyGemText = null;
        [SceneObject("./Text_FreeGem")]
        private Text freeGemText = null;
        [SceneObject("./Text_TotalGold")]
        private Text totalGoldText = null;
        [SceneObject("./Text_BuyGold")]
        private Text buyGoldText = null;
        [SceneObject("./Text_FreeGold")]
        private Text freeGoldText = null;
        [SceneObject("./Button_OK")]
        private Button confirmButton = null;
        #endregion

        protected override void Awake()
        {
            base.Awake();

            // Tapping the background and pressing OK both close the popup and play the click
            // sound, passing the control that was used.
            bgTrigger.AddListener(() =>
            {
                Close();
                ZenviRen.Sound.SoundModule.PlayUISound(Sound.UISound.Click, this.bgTrigger);
            });

            confirmButton.onClick.AddListener(() => {
                Close();
                ZenviRen.Sound.SoundModule.PlayUISound(Sound.UISound.Click, this.confirmButton);
            });
        }

        public void Initialize(int cashGem, int freeGem, int cashGold, int freeGold)
        {
            // Each total is the sum of its two parts; for example, 30 purchased and 20 free gems
            // show 50.
            totalGemText.CheckDefaultFont().text = (cashGem + freeGem).ToString();
            buyGemText.CheckDefaultFont().text = cashGem.ToString();
            freeGemText.CheckDefaultFont().text = freeGem.ToString();

            totalGoldText.CheckDefaultFont().text = (cashGold + freeGold).ToString();
            buyGoldText.CheckDefaultFont().text = cashGold.ToString();
            freeGoldText.CheckDefaultFont().text = freeGold.ToString();

            // Opens only after all labels are set, so the popup never shows stale amounts.
            Open();
        }
    }
}
