/*
 * Announces a tier change. Init opens the popup, stores the completion callback and, when a tier
 * is given, sets its icon and the tier-up or tier-down text with the tier's display name. Tapping
 * the background or pressing confirm closes the popup and then calls the callback.
 */
using ZenviRen.Data;
using Melvezo;
using UnityEngine.UI;

namespace ZenviRen.UI.Rank
{
    public class ChangeTierPopup : BasePopup
    {
        [SceneObject("./Background")] 
        private BackgroundTrigger bgTrigger;
        
        [SceneObject("./DescriptionText")] 
        private Text descriptionText;

        [SceneObject("./TierIcon_Large")] 
        private TierIcon tierIcon;
        
        [SceneObject("./ConfirmButton")] 
        private Button confirmButton;

        private System.Action completeCallback;


        protected override void Awake()
        {
            base.Awake();
            
            // InvokeComplete is added after Close on each trigger, so the callback runs after the
            // close request.
            bgTrigger.AddListener(Close);
            bgTrigger.AddListener(InvokeComplete);
            confirmButton.onClick.AddListener(Close);
            confirmButton.onClick.AddListener(InvokeComplete);
        }

        private void InvokeComplete()
        {
            completeCallback?.Invoke();
        }
        
        protected override void Start()
        {
            // The popup stays hidden from Start until Init calls Open.
            gameObject.SetActive(false);
        }

        public void Init(PVPTierData tier, bool isTierUp, System.Action onComplete = null)
        {
            Open();
            
            // The callback is stored before the null check. A null tier still opens the popup and
            // still fires the callback on close, but leaves the icon and text as they were.
            completeCallback = onComplete;
            
            if (tier == null)
            {
                return;
            }
            
            tierIcon.SetTier(tier.Icon, isTierUp, isTierUp);
            var tierChangeGuideKey = isTierUp ? "Text/Rank/Result/TierUp" : "Text/Rank/Result/TierDown";
            descriptionText.SetTextTranslator(tierChangeGuideKey, tier.DisplayName);
        }
    }
}
