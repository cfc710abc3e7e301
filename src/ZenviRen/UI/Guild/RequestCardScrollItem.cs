/*
 * A scroll row whose child buttons are card slots. Awake gathers the buttons and, per button, its
 * state selector, card view and count text into lists kept in the same order. SetData fills slot i
 * from CardRowList[i], marking it upgradable or showing progress, and hides buttons beyond the row
 * count. Clicking a slot dispatches a request popup for the card at that button's sibling index,
 * read from whatever data is current at click time.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using Melvezo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class RequestCardScrollItem : ScrollItem
    {
        private List<Button> buttonList;

        private RequestCardScrollData data;

        /// <summary>
        /// selectorList, cardViewList and countTextList are parallel to buttonList by index.
        /// </summary>
        private List<StateSelector.StateSelector_V3> selectorList = new List<StateSelector.StateSelector_V3>();

        private List<CardView> cardViewList = new List<CardView>();

        private List<Text> countTextList = new List<Text>();

        protected override void Awake()
        {
            base.Awake();
            buttonList = new List<Button>(GetComponentsInChildren<Button>());
            using (List<Button>.Enumerator enumerator = buttonList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Button button = enumerator.Current;
                    // Sibling index is captured per iteration, so each click closure keeps its own
                    // value.
                    int index = button.transform.GetSiblingIndex();
                    button.onClick.AddListener(delegate
                    {
                        new CardRequestAndSupportPopup.Show_RequestCard
                        {
                            CardRow = data.CardRowList[index]
                        }.Dispatch();
                        SoundModule.PlayUISound(UISound.Click, button.gameObject);
                    });
                    selectorList.Add(button.GetComponent<StateSelector.StateSelector_V3>());
                    cardViewList.Add(button.GetComponentInChildren<CardView>());
                    countTextList.Add(button.transform.FindChildByName<Text>("Text_Status"));
                    // Turns off the detail pointer handler on each slot's card.
                    button.GetComponentInChildren<ShowDetailCardPointerHandler>().enabled = false;
                }
            }
        }

        public override void SetData(IScrollItemData scrollData)
        {
            data = (scrollData as RequestCardScrollData);
            for (int i = 0; i < buttonList.Count; i++)
            {
                // Extra buttons are hidden, and card rows beyond the button count are not shown.
                if (i < data.CardRowList.Count)
                {
                    CardRow cardRow = data.CardRowList[i];
                    EvtaRel.Data.CardData cardData = CardDataRepository.GetCardData(cardRow.cardName.RawValue);
                    int requiredCount = CardLevelUpRepository.GetRequiredCount(cardData.rarity, cardRow.level);
                    // At level 1 both progress and required count gain one. For example, level 1,
                    // extra 2, required 3 gives 3/4 in progress, while level 2, extra 4, required
                    // 4 gives upgradable.
                    int num = (cardRow.level != 1) ? cardRow.extra : (cardRow.extra + 1);
                    int num2 = (cardRow.level != 1) ? requiredCount : (requiredCount + 1);
                    cardViewList[i].Set(cardData, cardRow.level, 0);
                    // Count text is written only in the progress branch.
                    if (num >= num2)
                    {
                        selectorList[i].Set("Status_Upgradable");
                    }
                    else
                    {
                        selectorList[i].Set("Status_Progress");
                        countTextList[i].text = $"{num}/{num2}";
                    }
                    buttonList[i].SetActive(value: true);
                }
                else
                {
                    buttonList[i].SetActive(value: false);
                }
            }
        }
    }
}
