/*
 * Drives the matching screen's title, comment text and its back and cancel buttons. Both buttons
 * lead to the queue module's cancel state, and the queue module's lock and unlock messages control
 * whether the UI history may change scenes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Melvezo;
using EvtaRel.Duel;
using ZenviRen.Data;
using ZenviRen.Sound;
using ZenviRen.UI;
using SELRINOR.Network;

namespace ZenviRen
{
    public class MatchingSceneMain : MVUIPartBehaviour
    {
        public class Initilize : Melvezo.MessageBase
        {
            public string TitleKey;
        }

        [SceneObject("./Text_Title")]
        Text titleText = null;

        [SceneObject("./Button_Back")]
        Button backButton = null;

        [SceneObject("./Button_Cancel")]
        Button cancelButton = null;

        [SceneObject("./Text_Comment")]
        Text descriptionText = null;

        protected override void Awake()
        {
            base.Awake();

            backButton.onClick.AddListener(OnBackButton);
            // Back and Cancel share one handler, so both give the same cancel behaviour.
            cancelButton.onClick.AddListener(OnBackButton);

            descriptionText.SetTextTranslator("Text/MatchingScene/ReadyButtonWaiting");            
        }

        [Handler]
        void Handler(Initilize msg)
        {
            titleText.SetTextTranslator(msg.TitleKey);
        }

        [Handler]
        void OnLockBackButton(QueueModuleBase.LockBackButton msg)
        {
            // While locked, both buttons are disabled, and the history module is told to block
            // scene translation as well.
            backButton.interactable = false;
            cancelButton.interactable = false;

            var setBackButon = new UIHistoryModule.SetBackButton();
            setBackButon.LockSceneTranslate = true;
            setBackButon.Dispatch();
        }

        [Handler]
        void OnUnlockBackButton(QueueModuleBase.UnlockBackButton msg)
        {
            // Unlocking clears only the history lock; this handler does not change the buttons'
            // interactable state.
            var setBackButon = new UIHistoryModule.SetBackButton();
            setBackButon.LockSceneTranslate = false;
            setBackButon.Dispatch();
        }

        void OnBackButton()
        {
            // Both buttons are disabled before cancelling, so a second click cannot ask for the
            // cancel state again.
            backButton.interactable = false;
            cancelButton.interactable = false;

            var module = GameSystem.FindModule<QueueModuleBase>();
            module.SwitchToCancelState();

            SoundModule.PlayUISound(UISound.Cancel, gameObject);
        }
    }
}
