/*
 * Card-data lookup: CardData by descriptor or by name, or the list of every card name.
 */
using EvtaRel.Data;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace EvtaRel
{
    public interface ICardFactory
    {
        CardData GetCardData(CardDesc desc);
        CardData GetCardData(string name);
        List<string> GetAllCardNames();
    }
}
