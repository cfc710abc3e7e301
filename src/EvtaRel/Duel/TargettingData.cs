/*
 * JSON-bound description of how an effect picks targets: an ordered list of steps, each naming a
 * base, filters and ordering rules, with enums read and written as their names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public class TargettingData
    {
        /// <summary>
        /// GetTargets walks these steps in list order; a NeedPrevTarget step reads the slots picked
        /// by earlier steps.
        /// </summary>
        [JsonProperty]
        public readonly List<TargettingInfo> TargettingInfos;

        [JsonProperty]
        public bool IsNontargetting;

        public TargettingData(List<TargettingInfo> targettingInfos, bool isNontargetting)
        {
            TargettingInfos = targettingInfos;
            IsNontargetting = isNontargetting;
        }
    }

    public class TargettingInfo
    {
        [JsonProperty, JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public readonly TargettingBase TargettingBase;

        [JsonProperty(ItemConverterType = typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public readonly List<TargettingFilter> Filters;

        /// <summary>
        /// Applied in order after filtering; each one reorders or trims the surviving candidates.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public readonly List<TargetOrder> TargetOrders;

        public TargettingInfo(TargettingBase targettingBase, List<TargettingFilter> filters, List<TargetOrder> targetOrders)
        {
            this.TargettingBase = targettingBase;
            this.Filters = filters;
            this.TargetOrders = targetOrders;
        }
    }
}
