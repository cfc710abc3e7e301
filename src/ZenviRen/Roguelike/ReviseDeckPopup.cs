/*
 * Runs the deck-revision popup, where the player swaps cards from their deck for offered
 * candidates. Awake wires three candidate buttons and one button per deck slot, then hides the
 * popup; an OpenMessage or a call to Open fills the labels, resets the selection and sets how many
 * swaps are allowed. Clicking a candidate selects it; clicking a deck slot then copies the
 * candidate's name into that slot, updates the user's deck and locks both buttons. When the swap
 * count runs out, the skip button's handler closes the popup.
 */
namespace ZenviRen.Roguelike
{
    using System.Collections.Generic;
    using EvtaRel;
    using EvtaRel.Duel;
    using UnityEngine;
    using UnityEngine.UI;
    using Melvezo;
    using UnityEngine.Events;
    using ZenviRen.Localization;

    public partial class ReviseDeckPopup : MonoBehaviour
    {
        public partial class OpenMessage : MessageBase
        {
            public OpenMessage()
            {
            }
        }

        private void Awake()
        {
            // Pairs with the unregister in OnDestroy.
            GameSystem.RegisterObject(this);

            this.candidateTransforms = new Transform[]
            {
                transform.FindChildByPath("Window/Candidate0"),
                transform.FindChildByPath("Window/Candidate1"),
                transform.FindChildByPath("Window/Candidate2"),
            };

            for (int idx = 0; idx < this.candidateTransforms.Length; ++idx)
            {
                Transform candidateTransform = this.candidateTransforms[idx];
                Button candidateButton = candidateTransform.GetComponent<Button>();

                // A per-iteration copy, because a lambda that captured idx would see the loop's
                // final value.
                int capturedIndex = idx;
                candidateButton.onClick.AddListener(() =>
                {
                    selectedCandidateIndex = capturedIndex;
                    // The selection indicator is moved under the clicked candidate and centred on
                    // it.
                    selectionIndicatorTransform.SetParent(candidateTransform);
                    selectionIndicatorTransform.localPosition = Vector3.zero;
                    selectionIndicatorTransform.SetActive(true);
                });
            }

            // Expects myDeckTransform to have at least Deck.MaxCardCount children, one per deck
            // slot.
            for (int idx = 0; idx < Deck.MaxCardCount; ++idx)
            {
                Transform cardTransform = this.myDeckTransform.GetChild(idx);
                Button cardButton = cardTransform.GetComponent<Button>();

                int capturedIndex = idx;
                cardButton.onClick.AddListener(() =>
                {
                    // Deck clicks do nothing until a candidate is selected; -1 means none.
                    if (selectedCandidateIndex >= 0)
                    {
                        Transform candidateTransform = this.candidateTransforms[selectedCandidateIndex];
                        Text srcText = candidateTransform.GetComponentInChildren<Text>();
                        Button candidateButton = candidateTransform.GetComponent<Button>();
                        candidateButton.interactable = false;

                        Text destText = cardTransform.GetComponentInChildren<Text>();
                        FontManager.CheckDefaultFont(destText).text = srcText.text;
                        cardButton.interactable = false;

                        // The deck change is made through UserStatus using the slot index and the
                        // name shown on the candidate label.
                        this.module.UserStatus.ReplaceCard(capturedIndex, srcText.text); // 실제로 카드 리스트도 변경(_userStatus.DeckInfo.Cards 변경)

                        revisableCount--;
                        if (revisableCount <= 0)
                        {
                            // Uses the skip button's own handler, so running out of swaps closes
                            // the popup the same way skipping does.
                            this.skipButton.onClick.Invoke();
                        }

                        // Clearing the selection means the next swap needs a new candidate click.
                        selectedCandidateIndex = -1;
                        selectionIndicatorTransform.SetActive(false);
                    }
                });
            }

            this.skipButton.onClick.AddListener(() =>
            {
                this.gameObject.SetActive(false);
            });

            // The popup starts hidden until opened.
            this.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            // Unregisters only while GameSystem reports itself initialized.
            if (GameSystem.IsInitialized)
            {
                GameSystem.UnregisterObject(this);
            }
        }

        [Handler]
        private void OnHandle(ReviseDeckPopup.OpenMessage msg)
        {
            // Candidates come from the module's revisable card names.
            this.Open(msg.IsDuelReward, this.module.GetRevisableCardNames());
        }

        /// <summary>
        /// Resets all buttons and the selection so a previous opening's locked buttons do not carry
        /// over.
        /// </summary>
        public void Open(bool isDuelReward_, string[] candidateCardNames)
        {
            this.InitializeCandidates(candidateCardNames);
            this.InitializeMyDeck(this.module.UserStatus.DeckInfo.Cards);

            this.selectionIndicatorTransform.SetActive(false);
            this.selectedCandidateIndex = -1;
            foreach (Transform candidateTransform in this.candidateTransforms)
            {
                Button candidateButton = candidateTransform.GetComponent<Button>();
                candidateButton.interactable = true;
            }

            for (int idx = 0; idx < Deck.MaxCardCount; ++idx)
            {
                Transform cardTransform = this.myDeckTransform.GetChild(idx);
                Button cardButton = cardTransform.GetComponent<Button>();
                cardButton.interactable = true;
            }

            this.isDuelReward = isDuelReward_;

            // A duel reward allows one swap; any other opening allows three.
            if (this.isDuelReward)
            {
                this.revisableCount = 1;
            }
            else
            {
                this.revisableCount = 3;
            }

            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// Writes one name per candidate slot, so it expects no more names than the three slots;
        /// with fewer names, the remaining slots keep their old text.
        /// </summary>
        private void InitializeCandidates(string[] candidateCardNames)
        {
            for (int idx = 0; idx < candidateCardNames.Length; ++idx)
            {
                Text text = this.candidateTransforms[idx].GetComponentInChildren<Text>(true);
                FontManager.CheckDefaultFont(text).text = candidateCardNames[idx];
            }
        }

        /// <summary>
        /// Needs at least Deck.MaxCardCount entries in cardInfoList, one per deck slot.
        /// </summary>
        private void InitializeMyDeck(List<CardInfo> cardInfoList)
        {
            for (int idx = 0; idx < Deck.MaxCardCount; ++idx)
            {
                Transform cardTransform = this.myDeckTransform.GetChild(idx);
                Text text = cardTransform.GetComponentInChildren<Text>(true);
                FontManager.CheckDefaultFont(text).text = cardInfoList[idx].CardName;
            }
        }
    }
}
