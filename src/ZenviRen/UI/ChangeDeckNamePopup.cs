/*
 * Lets the player rename a deck through a text field and reports the new name as a ChangeDeckName
 * message carrying the deck index given to Initialize.
 */
namespace ZenviRen.UI
{
    using System;
    using Melvezo;
    using UnityEngine;
    using UnityEngine.UI;

    using ZenviRen.Protocol;
    using static ZenviRen.Data.DB;
    using EvtaRel.Data;
    using ZenviRen.Sound;

    public class ChangeDeckNamePopup : BasePopup
    {
        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;
        [SceneObject("./InputField")]
        InputField inputField;
        [SceneObject("./InputField/Placeholder")]
        Text placeHolderText;

        [SceneObject("./ConfirmButton")]
        Button confirmButton;

        public class ChangeDeckName : MessageBase
        {
            public int Index;
            public string DeckName;
        }

        /// <summary>
        /// The deck index from Initialize, sent back unchanged with the new name.
        /// </summary>
        int index;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, bgTrigger.gameObject);
                Close();
            });
            confirmButton.onClick.AddListener(() =>
            {
                // An empty or null entry sends nothing, but the popup still plays the click sound
                // and closes.
                if (!inputField.text.IsNullOrEmpty())
                    new ChangeDeckName
                    {
                        Index = index,
                        DeckName = inputField.text,
                    }.Dispatch();

                SoundModule.PlayUISound(UISound.Click, bgTrigger.gameObject);
                Close();
            });
        }

        public void Initialize(int index, string deckName)
        {
            this.index = index;
            // The old name is also used as the placeholder, so it stays visible in the field if
            // the player clears the text.
            placeHolderText.text = deckName;
            inputField.text = deckName;
            inputField.ActivateInputField();

            Open();
        }
    }
}
