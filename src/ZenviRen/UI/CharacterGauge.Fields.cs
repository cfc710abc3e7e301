using UnityEngine;

namespace ZenviRen.UI
{
    public partial class CharacterGauge
    {
        [SerializeField] TextMeter healthMeter;
        [SerializeField] TextMeter attackMeter;
        /// <summary>
        /// Shown for ranged characters only.
        /// </summary>
        [SerializeField] GameObject rangeIconGroup;
    }
}
