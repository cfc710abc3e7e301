/*
 * Shows one operation stage on the stage screen. Init sets the leader card, name and level. It
 * then applies a status that picks the grayscale level and a StatusSelector state. Only the
 * Current status wires the click handler and starts the attention pulse. Clicking records a
 * "Popup" history entry that reopens the stage's start popup, runs it at once and plays the click
 * sound.
 */
using System;
using ZenviRen.Localization;
using ZenviRen.UI.Modal;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Operation
{
    public class OperationStageIcon : MVUIPartBehaviour
    {
        public enum IconStatus
        {
            Locked,
            Complete,
            Currtent
        }

        [SceneObject("./Text_CharacterName")] private Text characterNameText;
        [SceneObject("./Text_LV")] private Text levelText;
        /// <summary>
        /// Border image whose alpha Play_Attention animates on the current stage.
        /// </summary>
        [SceneObject("./Effect_CurrentBorder")] private Image currentEffect;

        // attention animation
        [TitleGroup("Attention")]
        [LabelText("Duration")]
        [SerializeField] private float attention_duration;
        /// <summary>
        /// loopCount and loopType go straight into DOTween's SetLoops, where a count of -1 means
        /// looping forever.
        /// </summary>
        [TitleGroup("Attention")]
        [SerializeField] private int loopCount;
        [TitleGroup("Attention")]
        [SerializeField] private LoopType loopType;

        public void Init(IconStatus status, int level, DeckInfo deckinfo, int id, string userName, int index)
        {
            // The deck's leader card fills the child layout named CARD_Leader.
            CardData card = Data.DB.CardDataRepository.GetCardData(deckinfo.LeaderCard);
            var leaderViewLayout = gameObject.FindChildByName<CardViewLayout>("CARD_Leader");
            leaderViewLayout.Set(card);

            FontManager.CheckDefaultFont(characterNameText).text = userName;
            FontManager.CheckDefaultFont(levelText).text = $"LV. {level}";

            
            // Zero-based positions 2 and 4, the third and fifth icons, turn on the reward box
            // state before the status state is set.
            if (index == 2 || index == 4)
            {
                this.GetComponent<StatusSelector>().Set("RewardBoxOn");
            }

            // Grayscale strength goes from 1 for Locked, to 0.5 for Complete, to 0 for Current.
            switch (status)
            {
                case IconStatus.Locked:
                    {
                        this.GetComponentInChildren<UIEffect>().GrayscaleStrength = 1f;
                        this.GetComponent<StatusSelector>().Set("Locked");
                    }
                    break;
                case IconStatus.Complete:
                    {
                        this.GetComponentInChildren<UIEffect>().GrayscaleStrength = 0.5f;
                        this.GetComponent<StatusSelector>().Set("Complete");
                    }
                    break;
                case IconStatus.Currtent:
                    {
                        this.GetComponentInChildren<UIEffect>().GrayscaleStrength = 0.0f;
                        this.GetComponent<StatusSelector>().Set("Current");

                        Button button = this.GetComponentInChildren<Button>();

                        // Removing old listeners first keeps repeated Init calls from stacking
                        // click handlers.
                        button.onClick.RemoveAllListeners();
                        button.onClick.AddListener(() =>
                        {
                            Action action = new Action(() =>
                            {
                                var mode = new ModalModule.OpenOperationStartMessage();
                                mode.StageID = id;
                                mode.OnClose = () =>
                                {
                                    new MVStateModule.PopHistory().Dispatch();
                                };

                                mode.OnConfirm = () =>
                                {
                                    new MVStateModule.ClearHistory().Dispatch();
                                };

                                mode.Dispatch();
                            });

                            // The opener is stored in history under the name "Popup" and then run
                            // once. Closing the popup pops that entry, and confirming clears the
                            // whole history.
                            new MVStateModule.AddHistory
                            {
                                Name = "Popup",
                                Action = action
                            }.Dispatch();

                            action.Invoke();

                            Sound.SoundModule.PlayUISound(Sound.UISound.Click, button.gameObject);
                        });

                        Play_Attention();
                    };
                    break;
            }
        }

        public void Play_Attention()
        {
            // Any tween stored under this transform's hash code is killed first, so repeated calls
            // leave a single attention animation running.
            ActiveTweenPool.Instance.Kill(transform.GetHashCode());

            var seq = DOTween.Sequence()
            .OnStart(() =>
            {
                currentEffect.color.OverrideAlpha(1f);
            });

            // Fades the border alpha to 0 over attention_duration with linear easing, repeated
            // according to the serialized loop settings.
            seq.Append(DOTween.ToAlpha(() => currentEffect.color, a => currentEffect.color = a, 0f, attention_duration)
                .SetLoops(loopCount, loopType)
                .SetEase(Ease.Linear));

            ActiveTweenPool.Instance.Add(transform.GetHashCode(), seq);
        }
    }
}
