namespace ZenviRen.UI
{
    using UnityEngine;
    using ZenviRen.Localization;

    public partial class EventModeScrollItem
    {
        /// <summary>
        /// The event's first and last day (or its days of the week), as numbers in their texts.
        /// </summary>
        [SerializeField]
        private TextTranslator startDateText;

        [SerializeField]
        private TextTranslator endDateText;
    }
}
