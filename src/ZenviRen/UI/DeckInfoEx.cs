/*
 * Extension that turns a DeckInfo's DeckName into a display name, checking in order for the
 * starter deck, player-named decks and decks named after a Completed card, and otherwise returning
 * the raw name.
 */
namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    using EvtaRel;
    using Melvezo;
    using UnityEngine;

    public static class DeckInfoEx
    {
        public static string GetDisplayName(this DeckInfo info)
        {
            if (info.DeckName == "StarterDeck")
            {
                return LocalizationDataRepository.TranslateText("InitialDeckData/InitialDeck/DisplayName/A5A6F99C068C");
            }
            // A PlayerMale or PlayerFemale deck gets the user name only when the server module is
            // found; otherwise it falls through to the card lookup.
            if (info.DeckName.StartsWith("PlayerMale") || info.DeckName.StartsWith("PlayerFemale"))
            {
                var server = GameSystem.FindModule<SELRINOR.Network.ServerDataModule>();
                if (server != null)
                {
                    return string.Format(LocalizationDataRepository.TranslateText("Text/DeckEditor/NEW/DefaultDeckName"), server.UserName);
                }
            }

            EvtaRel.Data.CardData cardData = CardDataRepository.GetCardData(info.DeckName);
            if (cardData != null && cardData.progress == EvtaRel.Data.Progress.Completed)
            {
                return string.Format(LocalizationDataRepository.TranslateText("Text/DeckEditor/NEW/DefaultDeckName"), LocalizationDataRepository.TranslateText(cardData.currentAliasKey));
            }

            return info.DeckName;
        }
    }
}
