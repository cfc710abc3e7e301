/*
 * Shows the opponent half of a PVP duel result: play time, both player names, and a button that
 * opens the opponent's deck. The panel hides itself in Awake and becomes visible only when
 * Initialize is called. Initialize stores the deck that the button later sends in a popup message,
 * so the button shows whatever deck the most recent Initialize passed in.
 */
using System;
using Melvezo;
using EvtaRel;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using ZenviRen.Localization;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DeulResult
{
    public class PVPInfoUI : MVUIPartBehaviour
    {
        //---- Member Scene Objects ---- //
        [SceneObject("./PlayTime/Text")]
        private Text playTimeText = null;

        [SceneObject("./OpponentName/NameText")]
        private Text OpponentNameText = null;

        [SceneObject("./MyName/NameText")]
        private Text myNameText = null;

        [SceneObject("./OpponentDeckButton")]
        private Button opponentDeckButton = null;

        /// <summary>
        /// Passes straight through to the opponent deck button, so callers can lock or unlock deck
        /// viewing without reaching the button itself.
        /// </summary>
        public bool Interactable
        {
            get => opponentDeckButton.interactable;
            set => opponentDeckButton.interactable = value;
        }

        //---- Member Variables ---- //
        private DeckInfo opponentDeckInfo = null;
        
        //---- Members ---- //
        protected override void Awake()
        {
            base.Awake();

            // The listener reads opponentDeckInfo at click time rather than at registration, so it
            // always sends the value stored by the latest Initialize.
            opponentDeckButton.onClick.AddListener(()=> ShowDeck());

            // Starts hidden; Initialize is what turns it on.
            gameObject.SetActive(false);
        }


        public void Initialize(TimeSpan playTime, string myName, string OpponentName, DeckInfo opponentDeckInfo)
        {
            gameObject.SetActive(true);

            // Minutes and Seconds are the TimeSpan components, so 3 minutes 5 seconds renders as
            // "PLAY TIME 3:5".
            playTimeText.CheckDefaultFont().text = $"PLAY TIME {playTime.Minutes}:{playTime.Seconds}";
            myNameText.CheckDefaultFont().text = myName;
            OpponentNameText.CheckDefaultFont().text = OpponentName;

            // Kept for ShowDeck; before the first Initialize this is still null.
            this.opponentDeckInfo = opponentDeckInfo;
        }

        /// <summary>
        /// Sends a DeckInfoPopup.Show message carrying the stored opponent deck instead of opening
        /// a popup directly.
        /// </summary>
        private void ShowDeck()
        {
            ZenviRen.UI.DeckInfoPopup.Show msg = new ZenviRen.UI.DeckInfoPopup.Show();
            msg.DeckInfo = opponentDeckInfo;
            msg.Dispatch(); 
        }
    }
}
