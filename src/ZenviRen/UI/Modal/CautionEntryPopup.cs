/*
 * Shows a two-button caution popup. Initialize sets the description and wires cancel and start
 * buttons, each of which plays a click sound, closes the popup and then runs its callback; the
 * popup opens at the end of Initialize.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Localization;
using UnityEngine.Events;
using ZenviRen.Sound;

namespace ZenviRen.UI.Modal
{
    public class CautionEntryPopup : BasePopup
    {
        [SceneObject("./Text_Description")]
        private Text descriptionText;
        [SceneObject("./Button_Cancel")]
        private Button cancelButton;
        [SceneObject("./Button_Start")]
        private Button startButton;

        /// <summary>
        /// description을 설정하고 생성합니다.
        /// </summary>
        public void Initialize(string description, Action onCancel, Action onStart)
        {
            // onCancel is also hooked to the back-button event, in addition to the cancel button
            // below.
            OnBackButton += onCancel;

            descriptionText.CheckDefaultFont().text = description;

            cancelButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, cancelButton.gameObject);
                Close();
                // The callback runs after Close and is skipped when null.
                onCancel?.Invoke();
            });
            startButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, startButton.gameObject);
                Close();
                onStart?.Invoke();
            });

            Open();
        }
    }
}
