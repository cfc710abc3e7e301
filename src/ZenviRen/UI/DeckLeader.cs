/*
 * Shows the deck's leader card and its translated name when an InitDeckLeader message arrives.
 */
using UnityEngine.UI;
using Melvezo;
using ZenviRen.UI.DeckEditor;
using EvtaRel.Data;

namespace ZenviRen.UI
{
    public class DeckLeader : MVUIPartBehaviour
    {
        /// <summary>
        /// The path "./" binds the slot found on this same object.
        /// </summary>
        [SceneObject("./")]
        LeaderCardSlot leaderCardSlot;

        [SceneObject("./Text_Leader")]
        Text leaderNameText;

        [Handler]
        void Handler(InitDeckLeader msg)
        {
            leaderCardSlot.SetLeader(msg.LeaderCardData);
            leaderNameText.SetTextTranslator(msg.LeaderName);
        }

        public class InitDeckLeader : MessageBase
        {
            public string LeaderName;
            public CardData LeaderCardData;
        }
    }
}
