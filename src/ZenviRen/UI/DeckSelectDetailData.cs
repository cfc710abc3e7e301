/*
 * Scroll list item holding a deck, its index, whether it is current, and a close callback.
 */
namespace ZenviRen.UI
{
    using System;
    using Localization;
    using UnityEngine;

    public class DeckSelectDetailData : IScrollItemData
    {
        public int Index;
        public EvtaRel.DeckInfo DeckInfo;
        public bool IsCurrent;
        public Action OnClose;
    }
}
