using System.Collections.Generic;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class OpponentPlayerHandModule
    {
        /// <summary>
        /// Where the hidden cards are shown from: every card of a hidden hand is this object. It sits
        /// beside the hand, whose children are all its cards.
        /// </summary>
        [SceneObject("OpponentPlayerHandLayer/OpponentPlayerHandPivot")]
        GameObject opponentPlayerHandPivot;

        GameObject cardSpritePrefab;

        /// <summary>
        /// The card objects of a shown hand, by card id.
        /// </summary>
        readonly Dictionary<int, GameObject> cardDictionary;
    }
}
