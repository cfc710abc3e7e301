/*
 * Shows one card before and after the renewal side by side, with the signed change in cost, attack
 * and HP and the player's particle balance for the card's rarity. Initialize fills every field,
 * hides the rows that did not change, sets whether decomposition is allowed, opens the popup and
 * then starts a coroutine that refreshes the layout group. The decompose button closes the popup
 * and dispatches Call_DecomposePopup with the after card's name, so Initialize must run before
 * that button can send a name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Sound;
using EvtaRel.Data;
using EvtaRel.Duel;
using static ZenviRen.MoneyModule;
using ZenviRen.Localization;
using ZenviRen.UI.StateSelector;
using static ZenviRen.Data.DB;

namespace ZenviRen.UI
{
    public class CardChangeLogPopup : BasePopup
    {
        public class Call_DecomposePopup : MessageBase
        {
            public string CardName;
        }

        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;

        [SceneObject("./ParticleGroup")]
        StateSelector_V3 particleGroup;
        [SceneObject("./Text_Particle")]
        Text particleCounText;

        [SceneObject("./CardGroup")]
        LayoutGroup layoutGroup;
        [SceneObject("./CARD_Detail_Before")]
        GraphicRenderTexture beforeCard;
        [SceneObject("./CARD_Detail_After")]
        CardView afterCard;

        [SceneObject("./BeforeBalance/Text_Cost")]
        Text beforeCostText;
        [SceneObject("./BeforeBalance/Text_Atk")]
        Text beforeAtkText;
        [SceneObject("./BeforeBalance/Text_Hp")]
        Text beforeHpText;
        [SceneObject("./BeforeBalance/Text_Description")]
        Text beforeDescText;
        [SceneObject("./AfterBalance/Text_Cost")]
        Text afterCostText;
        [SceneObject("./AfterBalance/Text_Atk")]
        Text afterAtkText;
        [SceneObject("./AfterBalance/Text_Hp")]
        Text afterHpText;
        [SceneObject("./AfterBalance/Text_Description")]
        Text afterDescText;
        [SceneObject("./AfterBalance/Text_DiffCost")]
        Text diffCostText;
        [SceneObject("./AfterBalance/Text_DiffAtk")]
        Text diffAtkText;
        [SceneObject("./AfterBalance/Text_DiffHp")]
        Text diffHpText;

        [SceneObject("./Button_Decompose")]
        Button decomposeButton;

        [SerializeField] TextTranslator decomposableText;
        [SerializeField] GameObject lineGroup;

        /// <summary>
        /// Name of the after card, set by Initialize and sent with Call_DecomposePopup.
        /// </summary>
        string cardName;

        protected override void Awake()
        {
            base.Awake();

            // Tapping the background closes the popup without decomposing.
            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Confirm, bgTrigger);
            });

            decomposeButton.onClick.AddListener(Decompose);
        }

        public void Initialize(CardData beforeCardData, CardData afterCardData, int level, int count)
        {
            cardName = afterCardData.name;

            // afterCard first receives the before data, beforeCard renders at that point, then
            // afterCard is set to the after data; the order of these three calls decides what
            // afterCard holds when RenderNow runs.
            afterCard.Set(beforeCardData, level, 0);
            beforeCard.RenderNow();

            afterCard.Set(afterCardData, level, 0);

            // The money key is the rarity's text followed by Particle; the shown count falls back
            // to 0 when the query fails.
            var particle = $"{afterCardData.rarity}Particle";
            var querry = new GetMoneyQuery(particle);
            particleGroup.Set(particle);
            particleCounText.CheckDefaultFont().text = querry.Query() ? ValueTextUpdater.GetLocaleValue(querry.Money) : 0.ToString();

            // count is both the number inside the decomposable text and the value that enables the
            // decompose button below.
            decomposableText.SetStringFormatArgs(count);
            decomposableText.ApplyTranslate();

            // before card
            var beforeCardAtk = DuelCalculator.GetCharacterAttackByLevel(beforeCardData.atk, CardLevelEnhanceDataRepository.EnhanceTable, level, beforeCardData.rarity);
            var beforeCardHp = DuelCalculator.GetCharacterHpByLevel(beforeCardData.hp, CardLevelEnhanceDataRepository.EnhanceTable, level, beforeCardData.rarity);
            var beforeCardTriggerValues = Data.TriggerDataRepository.GetTriggerValueByLevel(beforeCardData, level);

            beforeCostText.CheckDefaultFont().text = beforeCardData.cost.ToString();
            beforeAtkText.CheckDefaultFont().text = beforeCardAtk.ToString();
            beforeHpText.CheckDefaultFont().text = beforeCardHp.ToString();
            beforeDescText.SetTextTranslator(beforeCardData.textKey, beforeCardTriggerValues.ToArray());

            // after card
            var afterCardAtk = DuelCalculator.GetCharacterAttackByLevel(afterCardData.atk, CardLevelEnhanceDataRepository.EnhanceTable, level, afterCardData.rarity);
            var afterCardHp = DuelCalculator.GetCharacterHpByLevel(afterCardData.hp, CardLevelEnhanceDataRepository.EnhanceTable, level, afterCardData.rarity);
            var afterCardTriggerValues = Data.TriggerDataRepository.GetTriggerValueByLevel(afterCardData, level);

            afterCostText.CheckDefaultFont().text = afterCardData.cost.ToString();
            afterAtkText.CheckDefaultFont().text = afterCardAtk.ToString();
            afterHpText.CheckDefaultFont().text = afterCardHp.ToString();
            afterDescText.SetTextTranslator(afterCardData.textKey, afterCardTriggerValues.ToArray());

            // cost
            int diffCost = afterCardData.cost - beforeCardData.cost;
            if (diffCost > 0)
            {
                diffCostText.CheckDefaultFont().text = $"+{diffCost}";
            }
            else if (diffCost < 0)
            {
                diffCostText.CheckDefaultFont().text = diffCost.ToString();
            }
            else
            {
                diffCostText.CheckDefaultFont().text = string.Empty;
                beforeCostText.transform.parent.SetActive(false);
                afterCostText.transform.parent.SetActive(false);
            }

            // atk
            int diffAtk = afterCardAtk - beforeCardAtk;
            if(diffAtk > 0)
            {
                diffAtkText.CheckDefaultFont().text = $"+{diffAtk}";
            }
            else if (diffAtk < 0)
            {
                diffAtkText.CheckDefaultFont().text = diffAtk.ToString();
            }
            else
            {
                diffAtkText.CheckDefaultFont().text = string.Empty;
                beforeAtkText.transform.parent.SetActive(false);
                afterAtkText.transform.parent.SetActive(false);
            }

            // hp
            int diffHp = afterCardHp - beforeCardHp;
            if (diffHp > 0)
            {
                diffHpText.CheckDefaultFont().text = $"+{diffHp}";
            }
            else if (diffHp < 0)
            {
                diffHpText.CheckDefaultFont().text = diffHp.ToString();
            }
            else
            {
                diffHpText.CheckDefaultFont().text = string.Empty;
                beforeHpText.transform.parent.SetActive(false);
                afterHpText.transform.parent.SetActive(false);
            }

            // 변화된 내용이 없다면
            bool hasDifference = beforeDescText.text.CompareTo(afterDescText.text) != 0;
            if(hasDifference == false)
            {
                beforeDescText.SetActive(false);
                afterDescText.SetActive(false);
                lineGroup.SetActive(false);
            }

            // 분해 가능 여부 검사
            decomposeButton.interactable = (count > 0);

            Open();
            StartCoroutine(InitializeLayoutGroup());
        }

        /// <summary>
        /// Turning the layout group off and on makes it rebuild; doing it one frame and again two
        /// frames after Open recomputes the layout after the changes made in Initialize have had a
        /// frame to apply.
        /// </summary>
        IEnumerator InitializeLayoutGroup()
        {
            yield return null;

            layoutGroup.enabled = false;
            layoutGroup.enabled = true;

            yield return null;

            layoutGroup.enabled = false;
            layoutGroup.enabled = true;
        }

        void Decompose()
        {
            // The popup closes before the request is dispatched, carrying cardName from the last
            // Initialize.
            QuickClose();
            SoundModule.PlayUISound(UISound.Cancel, decomposeButton.gameObject);

            new Call_DecomposePopup
            {
                CardName = this.cardName
            }.Dispatch();
        }
    }
}
