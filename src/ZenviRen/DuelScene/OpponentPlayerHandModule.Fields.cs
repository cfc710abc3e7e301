using System.Collections.Generic;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class OpponentPlayerHandModule
    {
        /// <summary>
        /// Where the hidden cards are shown from: every card of a hidden hand is this object.
        /// </summary>
        [SceneObject("OpponentPlayerHandLayer/OpponentPlayerHand/Pivot")]
        GameObject opponentPlayerHandPivot;

        GameObject cardSpritePrefab;

        /// <summary>
        /// The card objects of a shown hand, by card id.
        /// </summary>
        readonly Dictionary<int, GameObject> cardDictionary;
    }
}
