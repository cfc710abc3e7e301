/*
 * Configures a reusable confirm/cancel dialog through five Initialize layouts: with or without a
 * title, and with no buttons, a confirm button, or confirm and cancel buttons. Each button and the
 * background trigger set the clickedCancel flag, play a sound and call Close. The handlers added
 * to OnClose then read that flag to choose which callback runs. Every overload plays the popup
 * sound and leaves the object inactive, and none of them calls Open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Localization;
using UnityEngine.Events;
using ZenviRen.Sound;
using Sirenix.OdinInspector;

namespace ZenviRen.UI.Modal
{
    public class ConfirmCancelPopup : BasePopup
    {
        [SceneObject("./Frame")]
        private StatusSelector frameSelector;
        [SceneObject("./Contents")]
        private StatusSelector contentsSelector;
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;
        [SceneObject("./TitleText")]
        private Text titleText;
        [SceneObject("./ContentText")]
        private Text contentText;
        [SceneObject("./DescriptionText")]
        private Text descriptionText;
        [SceneObject("./ConfirmButton")]
        private Button confirmButton;
        [SceneObject("./ConfirmButton/Text")]
        private Text confirmText;
        [SceneObject("./ConfirmButton/TextDisable")]
        private Text confirmDisableText;
        [SceneObject("./CancelButton")]
        private Button cancelButton;
        [SceneObject("./CancelButton/Text")]
        private Text cancelText;
        [SceneObject("./CancelButton/TextDisable")]
        private Text cancelDisableText;

        [SerializeField, TitleGroup("FrameRed - Text Color")]
        private Color titleColor_FR;
        [SerializeField, TitleGroup("FrameRed - Text Color")]
        private Color contentColor_FR;
        [SerializeField, TitleGroup("FrameRed - Text Color")]
        private Color descriptionColor_FR;

        [SerializeField, TitleGroup("FrameGrayBlue - Text Color")]
        private Color titleColor_FGB;
        [SerializeField, TitleGroup("FrameGrayBlue - Text Color")]
        private Color contentColor_FGB;
        [SerializeField, TitleGroup("FrameGrayBlue - Text Color")]
        private Color descriptionColor_FGB;

        /// <summary>
        /// Set to true by the OnOpen handler and back to false by the OnClose handler registered in
        /// Awake.
        /// </summary>
        bool opened = false;
        /// <summary>
        /// Starts true and only the confirm button sets it to false, so any other close runs the
        /// cancel or background callback rather than confirmAction.
        /// </summary>
        bool clickedCancel = true;

        protected override void Awake()
        {
            base.Awake();

            OnOpen += () =>
            {
                opened = true;
            };

            OnClose += () =>
            {
                // A close that arrives with no open recorded returns early without touching the
                // flag.
                if (!opened)
                    return;

                opened = false;
            };
        }

        /// <summary>
        /// description을 설정하고 생성합니다. (글자 색상 포함)
        /// </summary>
        public void Initialize(string description, Action backgroundAction, FrameColor color = FrameColor.GrayBlue)
        {
            // The frame state is the enum name; for example, FrameColor.Red selects the state
            // named Red.
            frameSelector.Set(color.ToString());
            contentsSelector.Set("UnTitle");

            SetTextColor(color);
            // With both buttons hidden, the background is the only way out: tapping it closes the
            // popup and runs backgroundAction through its OnClose handler.
            SetBGTrigger(backgroundAction);
            SetUnTitleContent(description);
            // SetConfirm is not called here, so no confirm handler is added to OnClose.
            confirmButton.SetActive(false);
            cancelButton.SetActive(false);
            
            SoundModule.PlayUISound(UISound.Popup, gameObject);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// confirm버튼 설정하고 생성합니다. (글자 색상 포함)
        /// </summary>
        public void Initialize(string description, string confirmText, Action confirmAction, FrameColor color = FrameColor.GrayBlue)
        {
            frameSelector.Set(color.ToString());
            contentsSelector.Set("UnTitle");

            SetTextColor(color);
            // The background reuses confirmAction. A tap sets clickedCancel to true, so the
            // background handler runs it; the confirm button sets the flag to false, so only
            // SetConfirm's handler runs it. Either way it runs once.
            SetBGTrigger(confirmAction);
            SetUnTitleContent(description);
            SetConfirm(confirmText, confirmAction);
            cancelButton.SetActive(false);

            SoundModule.PlayUISound(UISound.Popup, gameObject);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// confirm버튼 설정하고 생성합니다. (글자 색상 포함)  : 제목 포함 버전
        /// </summary>
        public void Initialize(string title, string content, string confirmText, Action confirmAction, FrameColor color = FrameColor.GrayBlue)
        {
            frameSelector.Set(color.ToString());
            contentsSelector.Set("Title");

            SetTextColor(color);
            SetBGTrigger(confirmAction);
            SetTitleContent(title, content);
            SetConfirm(confirmText, confirmAction);
            cancelButton.SetActive(false);

            SoundModule.PlayUISound(UISound.Popup, gameObject);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// confirm, cancle버튼 설정하고 생성합니다. (글자 색상 포함)
        /// </summary>
        public void Initialize(string description, string confirmText, string cancelText, Action confirmAction, Action cancelAction, FrameColor color = FrameColor.GrayBlue, bool useBackgroundClose = false)
        {
            frameSelector.Set(color.ToString());
            contentsSelector.Set("UnTitle");

            SetTextColor(color);
            // Without useBackgroundClose this call adds no background listeners. With it, a
            // background tap sets clickedCancel and closes, so cancelAction runs through
            // SetCancel's handler, because the background handler has no action of its own.
            if (useBackgroundClose)
                SetBGTrigger();
            SetUnTitleContent(description);
            SetConfirm(confirmText, confirmAction);
            SetCancel(cancelText, cancelAction);

            SoundModule.PlayUISound(UISound.Popup, gameObject);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// confirm, cancle버튼 설정하고 생성합니다. (글자 색상 포함)=> 제목 포함 버전
        /// </summary>
        public void Initialize(string title, string content, string confirmText, string cancelText, Action confirmAction, Action cancelAction, FrameColor color = FrameColor.GrayBlue, bool useBacgroundClose = false)
        {
            frameSelector.Set(color.ToString());
            contentsSelector.Set("Title");

            SetTextColor(color);
            if (useBacgroundClose)
                SetBGTrigger();
            SetTitleContent(title, content);
            SetConfirm(confirmText, confirmAction);
            SetCancel(cancelText, cancelAction);

            SoundModule.PlayUISound(UISound.Popup, gameObject);
            gameObject.SetActive(false);
        }

        private void SetTextColor(FrameColor color)
        {
            // Only GrayBlue and Red are handled; any other value leaves the three text colors as
            // they were.
            switch (color)
            {
                case FrameColor.GrayBlue:
                    titleText.color = titleColor_FGB;
                    contentText.color = contentColor_FGB;
                    descriptionText.color = descriptionColor_FGB;
                    break;
                case FrameColor.Red:
                    titleText.color = titleColor_FR;
                    contentText.color = contentColor_FR;
                    descriptionText.color = descriptionColor_FR;
                    break;
            }
        }

        private void SetBGTrigger(Action backgroundAction = null)
        {
            // Each call adds another OnClose handler and three more background listeners; nothing
            // here removes earlier ones.
            OnClose += () =>
            {
                if (backgroundAction != null && clickedCancel)
                    backgroundAction.Invoke();
            };
            // Listener order matters: the flag is set before Close, so the OnClose handlers
            // already see clickedCancel as true.
            bgTrigger.AddListener(() => { clickedCancel = true; });
            bgTrigger.AddListener(() => { SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject); });
            bgTrigger.AddListener(Close);
        }

        private void SetUnTitleContent(string description)
        {
            descriptionText.CheckDefaultFont().CheckDefaultFont().text = description;
        }

        private void SetTitleContent(string title, string content)
        {
            titleText.CheckDefaultFont().CheckDefaultFont().text = title;
            contentText.CheckDefaultFont().CheckDefaultFont().text = content;
        }

        private void SetConfirm(string confirmText, Action confirmAction)
        {
            // The normal label and the disabled-state label get the same text.
            this.confirmText.CheckDefaultFont().CheckDefaultFont().text = confirmText;
            confirmDisableText.CheckDefaultFont().CheckDefaultFont().text = confirmText;
            OnClose += () =>
            {
                // confirmAction runs only when the close came from the confirm button, because
                // that is the only place clickedCancel becomes false.
                if (confirmAction != null && !clickedCancel)
                    confirmAction.Invoke();
            };

            // The flag is set first, then the sound plays, then Close runs, so the OnClose
            // handlers read false.
            confirmButton.onClick.AddListener(() => { clickedCancel = false; });
            confirmButton.onClick.AddListener(() => { SoundModule.PlayUISound(UISound.Confirm, confirmButton.gameObject); });
            confirmButton.onClick.AddListener(Close);
        }

        private void SetCancel(string cancelText, Action cancelAction)
        {
            this.cancelText.CheckDefaultFont().CheckDefaultFont().text = cancelText;
            cancelDisableText.CheckDefaultFont().CheckDefaultFont().text = cancelText;
            OnClose += () =>
            {
                // This shares clickedCancel with the background trigger, so a background tap also
                // runs cancelAction.
                if (cancelAction != null && clickedCancel)
                    cancelAction.Invoke();
            };

            cancelButton.onClick.AddListener(() => { clickedCancel = true; });
            cancelButton.onClick.AddListener(() => { SoundModule.PlayUISound(UISound.Cancel, cancelButton.gameObject); });
            cancelButton.onClick.AddListener(Close);
            // The cancel button is shown only through this method; the overloads that skip it hide
            // the button explicitly.
            cancelButton.SetActive(true);
        }
    }
}
