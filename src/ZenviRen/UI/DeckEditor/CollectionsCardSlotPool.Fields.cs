namespace ZenviRen.UI.DeckEditor
{
    using UnityEngine;

    public partial class CollectionsCardSlotPool
    {
        /// <summary>
        /// The inactive slots that Spawn copies: one showing a card, one empty.
        /// </summary>
        [SerializeField] Transform cardSample;
        [SerializeField] Transform emptySample;
    }
}
