namespace ZenviRen.Unlock
{
    using System;
    using ZenviRen.Data;

    public static class UnlockFeatureExtMethod
    {
        /// <summary>
        /// The red dot of an unlocked feature: the indicator of the same name; any special mission
        /// chapter or difficulty ("SpecialMissionHard3") is SpecialMission's, Campaign is
        /// Camapign's.
        /// </summary>
        public static IndicatorData ConvertUnlockFeatureToIndicatorData(this string feature)
        {
            if (feature.StartsWith("SpecialMission"))
                return IndicatorData.SpecialMission;
            if (feature == "Campaign")
                return IndicatorData.Camapign;
            return (IndicatorData)Enum.Parse(typeof(IndicatorData), feature);
        }
    }
}
