/*
 * Builds the roguelike event-page screen. Awake registers with GameSystem and keeps the
 * container's existing children as hidden templates keyed by name. Initialize then clones one
 * button for each event cut on the module's current page and fills the page number, HP and
 * power-up texts. Each click opens a dialogue built by GetOnClickAction. Confirming processes the
 * cut, and for rest, deck revision and power-up it also advances the module to the next page and
 * calls Initialize again to rebuild the buttons.
 */
using System;
using System.Collections.Generic;

using ZenviRen;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.UI.Modal;
using Melvezo;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ZenviRen.Roguelike
{
    public partial class RoguelikeSceneMain : MonoBehaviour
    {
        private void Awake()
        {
            Melvezo.GameSystem.RegisterObject(this);

            // The templates are the children present at Awake, so they occupy indexes 0 to
            // Count-1, and Initialize relies on that order.
            cutButtonTemplates = new Dictionary<string, Transform>();
            for (int i = 0; i < cutButtonContainer.childCount; i++)
            {
                Transform child = cutButtonContainer.GetChild(i);
                // Dictionary.Add throws on a duplicate key, so template names must be unique and
                // follow the "<Type>EventNodeButton" pattern.
                cutButtonTemplates.Add(child.name, child);
                child.SetActive(false);
            }

            Initialize();
        }

        private void OnDestroy()
        {
            if (Melvezo.GameSystem.IsInitialized)
            {
                Melvezo.GameSystem.UnregisterObject(this);
            }
        }

        public void Initialize()
        {
            // Removes every child after the templates, which are the buttons from the previous
            // build. For example, with 6 templates and 3 old buttons, indexes 6 to 8 are
            // destroyed. Unity's Destroy takes effect after the current frame, so childCount stays
            // stable during this loop.
            for (int i = cutButtonTemplates.Count; i < cutButtonContainer.childCount; i++)
            {
                Transform child = cutButtonContainer.GetChild(i);
                Destroy(child.gameObject);
            }

            bool isRevisable = module.UserStatus.IsRevisable();
            bool isRecoverable = module.UserStatus.IsRecoverable();
            EventPage page = module.GetCurrentEventPage();

            foreach (EventCut eventCut in page)
            {
                string objectName = eventCut.Type + "EventNodeButton";

                // An event type without a matching template child throws KeyNotFoundException
                // here.
                Button template = cutButtonTemplates[objectName].GetComponent<Button>();
                Button eventCutButton = Instantiate(template, cutButtonContainer);
                // A click first runs the dialogue action and then marks this cut as selected on
                // the page captured in this build.
                eventCutButton.onClick.AddListener(GetOnClickAction(eventCut).Invoke);

                EventCut cut1 = eventCut;
                eventCutButton.onClick.AddListener(() =>
                {
                    page.SelectEventNode(cut1);
                });

                Text text = eventCutButton.GetComponentInChildren<Text>(true);
                text.CheckDefaultFont().text = GetButtonText(eventCut);

                eventCutButton.SetActive(true);

                // Deck-revision and rest buttons are still shown, but they are not interactable
                // when the user status disallows them.
                if (isRevisable == false && eventCut.Type == RoguelikeEventType.ReviseDeck)
                {
                    eventCutButton.interactable = false;
                }
                else if (isRecoverable == false && eventCut.Type == RoguelikeEventType.Rest)
                {
                    eventCutButton.interactable = false;
                }
            }

            pageNumberText.CheckDefaultFont().text = string.Format("#{0}", page.Number);
            hpText.CheckDefaultFont().text = string.Format("{0}/{1}", module.UserStatus.Hp, module.UserStatus.MaxHp);
            powerUpText.CheckDefaultFont().text = module.UserStatus.GetPowerUpListString();

            // When the last cut was a duel with a pending reward and revising is allowed, the
            // revise popup is opened through DelayedDispatch with a zero delay instead of a direct
            // dispatch.
            DuelEventCut duelEventCut = module.FindLastEventCut() as DuelEventCut;
            if (duelEventCut != null && duelEventCut.HasReward == true)
            {
                if (isRevisable == true)
                {
                    new ReviseDeckPopup.OpenMessage()
                    {
                        IsDuelReward = true
                    }
                    .DelayedDispatch(0.0f);
                }
            }
        }

        private Action GetOnClickAction(EventCut eventCut)
        {
            Action onConfirmAction;
            switch (eventCut.Type)
            {
                // Duel cuts only run Process; they do not advance the page or rebuild the buttons.
                case RoguelikeEventType.DuelNormal:
                case RoguelikeEventType.DuelMinorBoss:
                case RoguelikeEventType.DuelMainBoss:
                case RoguelikeEventType.DuelAvoidable:
                    onConfirmAction = delegate()
                    {
                        eventCut.Process(module);
                    };
                    break;

                case RoguelikeEventType.ReviseDeck:
                    onConfirmAction = delegate ()
                    {
                        eventCut.Process(module);
                        module.SetupNextEventPage();
                        Initialize();
                    };
                    break;

                case RoguelikeEventType.Rest:
                    onConfirmAction = delegate ()
                    {
                        eventCut.Process(module);
                        module.SetupNextEventPage();
                        Initialize();
                    };
                    break;

                // An unknown cut returns the action of its actual cut. Its button still reads
                // "??", but the dialogue text comes from GetButtonText on the actual cut.
                case RoguelikeEventType.Unknown:
                    UnknownEventCut unknown = (UnknownEventCut)eventCut;
                    return GetOnClickAction(unknown.ActualEventCut);

                case RoguelikeEventType.PowerUp:
                    // A power-up opens its own two-choice dialogue. Cancelling advances the page
                    // without calling Process, so the power-up is discarded.
                    return delegate ()
                    {
                        PowerUpEventCut powerUpEventCut = (PowerUpEventCut)eventCut;
                        PowerUpBase powerUp = powerUpEventCut.PowerUp;

                        new ModalModule.OpenDialogueMessage()
                        {
                            Description = string.Format("파워업 {0}을 발견했다.\n{1}", powerUp.PowerUpID, powerUp.Description),
                            ConfirmText = "얻기",
                            OnConfirmAction = delegate ()
                            {
                                eventCut.Process(module);
                                module.SetupNextEventPage();
                                Initialize();
                            },
                            CancelText = "버리기",
                            OnCancelAction = delegate ()
                            {
                                module.SetupNextEventPage();
                                Initialize();
                            }
                        }
                        .Dispatch();
                    };

                default:
                    // Any other type throws while the buttons are being built, not when a button
                    // is clicked.
                    throw new InvalidOperationException();
            }

            // Cases that break out of the switch share this wrapper: a one-button confirm dialogue
            // whose text matches the button's label.
            return delegate ()
            {
                new ModalModule.OpenDialogueMessage()
                {
                    Description = GetButtonText(eventCut),
                    ConfirmText = "확인",
                    OnConfirmAction = onConfirmAction
                }
                .Dispatch();
            };
        }

        private string GetButtonText(EventCut eventCut)
        {
            // Types with no case here fall back to the enum name, so a PowerUp button shows
            // "PowerUp".
            switch (eventCut.Type)
            {
                case RoguelikeEventType.DuelNormal:
                case RoguelikeEventType.DuelMinorBoss:
                case RoguelikeEventType.DuelMainBoss:
                    DuelEventCut cut = (DuelEventCut)eventCut;

                    EvtaRel.Data.CardData opponent = CardDataRepository.GetCardData(cut.StageData.OpponentLeader);
                    string opponentName = LocalizationDataRepository.TranslateText(opponent.currentAliasKey);

                    return string.Format("전투!\n{0}", opponentName);

                case RoguelikeEventType.DuelAvoidable:
                    cut = (DuelEventCut)eventCut;

                    opponent = CardDataRepository.GetCardData(cut.StageData.OpponentLeader);
                    opponentName = LocalizationDataRepository.TranslateText(opponent.currentAliasKey);

                    return string.Format("(미구현)\n특별 보상 전투\n{0}", opponentName);

                case RoguelikeEventType.Rest:
                    return "휴식\n체력+1000";

                case RoguelikeEventType.Unknown:
                    return "??\n??";

                case RoguelikeEventType.ReviseDeck:
                    return "카드\n획득";

                default:
                    return eventCut.Type.ToString();
            }
        }
    }
}
