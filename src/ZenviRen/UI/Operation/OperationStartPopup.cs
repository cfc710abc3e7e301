/*
 * Shows a pre-battle stage popup. An InitPopupCall message fills in the stage number, the enemy
 * leader image, three reward entries and one card view per card of the current deck, then calls
 * ShowPopup. ShowPopup and the HidePopupCall handler run mirrored DOTween sequences: the window
 * slides down from above and the deck and reward groups slide in from the sides, and on hide they
 * slide back out before everything is deactivated. Awake hides all of these objects first, so
 * nothing is visible until an init message arrives.
 */
using System;
using ZenviRen.Data;
using ZenviRen.Localization;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

using CardInfo = EvtaRel.CardInfo;
using DeckInfo = EvtaRel.DeckInfo;
using ZenviRen;
using static ZenviRen.Data.DB;
using ZenviRen.UI;

using System.Linq;
using ZenviRen.AssetBundle;
using UnityEngine.SceneManagement;

namespace ZenviRen.UI.Operation
{
    partial class OperationStartPopup : MVUIPartBehaviour
    {
        #region Custom Message
        public class InitPopupCall : Melvezo.MessageBase
        {
            public int StageNum { get; set; }
            public string Leader { get; set; }
            public int RewardGold { get; set; }
            public int RewardExp { get; set; }
        }
        /// <summary>
        /// Carries no data; receiving it only starts the slide-out in OnHidePopup.
        /// </summary>
        public class HidePopupCall : Melvezo.MessageBase
        {

        }
        #endregion
        #region Object Link
        [TitleAttribute("Info")]
        [SerializeField]
        [IndentAttribute(1)]
        [FoldoutGroup("Object Link")]
        private Text numberText = null;
        [SerializeField]
        [IndentAttribute(1)]
        [FoldoutGroup("Object Link")]
        private Image enemyLeaderImage = null;
        [TitleAttribute("Button")]
        [SerializeField]
        [IndentAttribute(1)]
        [FoldoutGroup("Object Link")]
        public Button confirmButton = null;
        [SerializeField]
        [IndentAttribute(1)]
        [FoldoutGroup("Object Link")]
        public Button closeButton = null;
        #endregion Object Link

        #region MVUIPartBehaviour Methods
        protected override void Awake()
        {
            base.Awake();

            // Everything starts inactive so nothing shows before OnInitPopup has filled the
            // content and run ShowPopup.
            window.SetActive(false);
            backGround.SetActive(false);
            deckListGroup.SetActive(false);
            rewardListGroup.SetActive(false);

            // The layout group arranges the card views that OnInitPopup instantiates under
            // deckListGroup side by side.
            HorizontalLayoutGroup layoutGroup = deckListGroup.GetComponent<HorizontalLayoutGroup>();
            layoutGroup.enabled = true;

        }
        #endregion MVUIPartBehaviour Methods

        private void ShowPopup()
        {
            var seq = DOTween.Sequence();

            // Runs first inside the sequence. It places the window 300 units above and the deck
            // and reward groups 500 units right and left, which are the slide-in start points and
            // the end points OnHidePopup moves back to.
            seq.AppendCallbackFix(() => {
                window.transform.localPosition = new Vector3(0, 300, 0);
                deckListGroup.transform.localPosition = new Vector3(500, -35, 0);
                rewardListGroup.transform.localPosition = new Vector3(-500, -28, 0);
            });

            // The objects stay inactive through this 0.2 s pause and only appear in the next
            // callback, already at their start positions.
            seq.AppendIntervalFix(0.2f);

            seq.AppendCallbackFix(() =>
            {
                this.SetActive(true);
                window.SetActive(true);

                backGround.SetActive(true);
                deckListGroup.SetActive(true);
                rewardListGroup.SetActive(true);
            });

            // Append starts the window's drop to y 0 after the activation callback, and the two
            // Join calls run the side slides in parallel over the same 0.3 s, with OutBack
            // overshooting slightly before settling.
            seq.Append(window.transform.DOLocalMoveY(0, 0.3f).SetEase(Ease.OutBack));
            seq.Join(deckListGroup.transform.DOLocalMoveX(0, 0.3f).SetEase(Ease.OutBack));
            seq.Join(rewardListGroup.transform.DOLocalMoveX(0, 0.3f).SetEase(Ease.OutBack));

            seq.Play();
            ActiveTweenPool.Instance.Add(GetHashCode(), seq);

            confirmButton.enabled = true;
            closeButton.enabled = true;
        }

        [Melvezo.Handler]
        private void OnHidePopup(HidePopupCall msg)
        {
            var seq = DOTween.Sequence();

            seq.Append(window.transform.DOLocalMoveY(300, 0.2f).SetEase(Ease.InOutBack));
            seq.Join(deckListGroup.transform.DOLocalMoveX(500, 0.2f).SetEase(Ease.InOutBack));
            seq.Join(rewardListGroup.transform.DOLocalMoveX(-500, 0.2f).SetEase(Ease.InOutBack));

            seq.AppendCallbackFix(() => {
                this.SetActive(false);
                window.SetActive(false);

                backGround.SetActive(false);
                deckListGroup.SetActive(false);
                rewardListGroup.SetActive(false);
            });

            seq.Play();
            ActiveTweenPool.Instance.Add(GetHashCode(), seq);

            // Disabled at once, while the slide-out is still playing; only ShowPopup enables them
            // again.
            confirmButton.enabled = false;
            closeButton.enabled = false;

            ZenviRen.Sound.SoundModule.PlayUISound(Sound.UISound.Cancel);
        }

        [Melvezo.Handler]
        private void OnInitPopup(InitPopupCall msg)
        {
            Text number = numberText.CheckDefaultFont();
            // Pads to at least two digits: stage 7 shows "07", stage 12 stays "12" and 123 is not
            // cut.
            number.text = msg.StageNum.ToString().PadLeft(2, '0');

            var sprite = AssetBundleManager.LoadCardAsset<Sprite>(msg.Leader, "character");

            if (sprite)
            {
                enemyLeaderImage.sprite = sprite;
                enemyLeaderImage.SetActive(true);
            }
            else
            {
                enemyLeaderImage.SetActive(false);
            }

            // The child count is read once and index 0 is destroyed each time, because
            // DestroyImmediate removes the child right away and the remaining children shift down.
            int count = rewardListGroup.transform.childCount;
            for (int i = 0; i < count; ++i)
                GameObject.DestroyImmediate(rewardListGroup.transform.GetChild(0).gameObject);

            GameObject tempRewards;

            // Each reward entry is an activated copy of a template, labelled through its child
            // named "Text" and placed at y -20; a RewardExp of 150 reads "150EXP".
            tempRewards = GameObject.Instantiate(rewardExp, rewardListGroup.transform);
            tempRewards.SetActive(true);
            Text expText = tempRewards.transform.FindChildByName<Text>("Text").CheckDefaultFont();
            expText.text = string.Format("{0}EXP", msg.RewardExp.ToString());
            tempRewards.transform.localPosition = new Vector3(0, -20, 0);
            tempRewards.transform.SetParent(rewardListGroup.transform);

            tempRewards = GameObject.Instantiate(rewardGold, rewardListGroup.transform);
            tempRewards.SetActive(true);
            Text goldText = tempRewards.transform.FindChildByName<Text>("Text").CheckDefaultFont();
            goldText.text = string.Format("{0}G", msg.RewardGold.ToString());
            tempRewards.transform.localPosition = new Vector3(0, -20, 0);
            tempRewards.transform.SetParent(rewardListGroup.transform);

            tempRewards = GameObject.Instantiate(rewardPoint, rewardListGroup.transform);
            tempRewards.SetActive(true);
            Text pointText = tempRewards.transform.FindChildByName<Text>("Text").CheckDefaultFont();
            pointText.text = string.Format("{0}PT", msg.RewardGold.ToString());
            tempRewards.transform.localPosition = new Vector3(0, -20, 0);
            tempRewards.transform.SetParent(rewardListGroup.transform);


            count = deckListGroup.transform.childCount;
            for (int i = 0; i < count; ++i)
                GameObject.DestroyImmediate(deckListGroup.transform.GetChild(0).gameObject);

            DeckModule deckModule = GameSystem.FindModule<DeckModule>();
            DeckInfo deckInfo = deckModule.CurrentDeckInfo;

            foreach (CardInfo cardInfo in deckInfo.Cards)
            {
                // csPrefab is passed by reference so the call can assign the field; one CARD_Hand
                // copy is made per deck card, in list order.
                GameObject sprites = GameObject.Instantiate(BundleResources.LoadIfNull(ref csPrefab, "Prefabs/UI/Card/CARD_Hand"), deckListGroup.transform);
                sprites.name = "CardSprite";

                var temp = sprites.GetComponent<RectTransform>();
                temp.pivot = new Vector2(0, 1);
                sprites.transform.localScale = new Vector3(0.6f, 0.6f, 0);

                var view = sprites.GetComponent<CardView>();

                var data = CardDataRepository.GetCardData(cardInfo.CardName);

                view.Set(data, cardInfo.Level, 0);

            }

            ShowPopup();
        }
    }
}
