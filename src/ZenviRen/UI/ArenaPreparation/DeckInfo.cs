/*
 * Shows the deck's total cost against the allowed cost and turns the detail view button on or off,
 * both driven by an InitDeckCost message.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Localization;
using ZenviRen.UI.Modal;
using ZenviRen.Sound;
using static ZenviRen.ChallengeModule;

namespace ZenviRen.UI.ArenaPreparation
{
    public class DeckInfo : MVUIPartBehaviour
    {
        [SceneObject("./Text_AverageNunber")]
        Text costText;

        [SceneObject("./Button_DeckDetailView")]
        Button deckDetailViewButton;

        [SerializeField]
        Color costOverColor;

        protected override void Awake()
        {
            base.Awake();
        }

        [Handler]
        void Handler(InitDeckCost msg)
        {
            // Within the limit, the number keeps the text's current color; over it, costOverColor
            // is used. For example, 32 against 30 shows "32" in that color followed by "/30". Only
            // the cost sits inside the color tag.
            Color color = msg.DeckCost <= msg.ValidDeckCost ? costText.color : costOverColor;
            string htmlColor = $"#{ColorUtility.ToHtmlStringRGBA(color)}";
            FontManager.CheckDefaultFont(costText).text = $"<color={htmlColor}>{msg.DeckCost}</color>/{msg.ValidDeckCost}";
            // This sets the Button component's enabled flag, not its interactable flag.
            deckDetailViewButton.enabled = msg.EnabledDetailViewButton;
        }

        public class InitDeckCost : MessageBase
        {
            public int DeckCost;
            public int ValidDeckCost;
            public bool EnabledDetailViewButton;
        }
    }
}
