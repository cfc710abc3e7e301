using UnityEngine;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
    public partial class AttendanceCheckPopup_new
    {
        /// <summary>
        /// The tab bar's back, shown while a weekly sheet runs.
        /// </summary>
        [SerializeField]
        GameObject tabBG;

        /// <summary>
        /// The weekly sheet's period (start and end date and hour).
        /// </summary>
        [SerializeField]
        TextTranslator weekEventPeriodText;
    }
}
