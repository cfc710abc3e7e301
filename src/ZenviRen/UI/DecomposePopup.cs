/*
 * Confirms decomposing one card, showing the card, its grind count as +N and the rewards.
 * Initialize saves the name and gold that the OK button later sends in DecomposeCard. Background
 * and Cancel both close without sending anything.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Sound;
using EvtaRel;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
    public class DecomposePopup : BasePopup
    {
        public class DecomposeCard : MessageBase
        {
            public CardName CardName { get; set; }
            public int Gold { get; set; }
        }

        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;
        [SceneObject("./CardViewPos")]
        Transform cardViewPos;
        [SceneObject("./Card_Count")]
        Text cardCountText;
        [SceneObject("./Rewards")]
        Transform content;
        [SceneObject("./Button_Cancel")]
        Button cancelButton;
        [SceneObject("./Button_OK")]
        Button confirmButton;

        /// <summary>
        /// Saved by Initialize only so the OK handler can send them; before the first Initialize
        /// they hold default values.
        /// </summary>
        CardName myCardName;
        int myGold;

        protected override void Awake()
        {
            base.Awake();

            this.bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Confirm, this.bgTrigger);
            });

            this.cancelButton.onClick.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Confirm, this.cancelButton);
            });

            this.confirmButton.onClick.AddListener(() =>
            {
                // The message carries the same gold value that Initialize displayed, read from
                // myGold after QuickClose.
                QuickClose();
                SoundModule.PlayUISound(UISound.Confirm, this.confirmButton);

                new DecomposeCard
                {
                    CardName = myCardName,
                    Gold = myGold,
                }.Dispatch();
            });
        }

        public void Initialize(CardName cardName, int level, string powderType, int powderCount, int gold, int grindCount)
        {
            myCardName = cardName;
            myGold = gold;

            var card = Object.Instantiate(IxmeZa.BundleResources.Load<CardView>(UIPrefabPath.CARD_Hand_RT), cardViewPos);
            // The new card is reset to the anchor's origin and unit scale so it sits exactly on
            // cardViewPos.
            card.transform.localPosition = Vector3.zero;
            card.transform.localScale = Vector3.one;
            card.Set(CardDataRepository.GetCardData(myCardName.RawValue), level, 0);

            cardCountText.CheckDefaultFont().text = $"+{grindCount}";

            RewardSlot_V2 goldSlot;
            // A gold slot appears only for a positive amount; the powder slot is always added,
            // even for a count of 0, so with gold 0 the rewards show powder alone.
            if (gold > 0)
            {
                goldSlot = Object.Instantiate(IxmeZa.BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2), content);
                goldSlot.SetData("Money", "Gold", gold);
            }

            var powderSlot = Object.Instantiate(IxmeZa.BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2), content);
            powderSlot.SetData("Money", powderType, powderCount);

            Open();
        }
    }
}
