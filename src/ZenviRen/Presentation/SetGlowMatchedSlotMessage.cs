/*
 * Presentation message holding, for each of two players, a set of matched slots and a danger flag.
 */
using System.Collections.Generic;
using EvtaRel;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ZenviRen.Presentation
{
    public class SetGlowMatchedSlotMessage : PresentationMessageBase
    {
        /// <summary>
        /// Being a HashSet, each slot appears at most once per player.
        /// </summary>
        public HashSet<SlotEnum> P1Matched;
        public HashSet<SlotEnum> P2Matched;
        public bool P1Danger;
        public bool P2Danger;
    }
}
