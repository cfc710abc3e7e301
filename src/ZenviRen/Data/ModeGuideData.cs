/*
 * One mode guide entry, matched to a player by PlayerLevel and ordered by Index. Fields mode maps
 * JSON onto fields rather than properties.
 */
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    [JsonObject(MemberSerialization.Fields)]
    public class ModeGuideData
    {
        public readonly int Index;
        public readonly int PlayerLevel;
        public readonly string Target;
        public readonly string Progress;
        public readonly string GuideTerm;
        public readonly string BubbleType;
        public readonly string GuideKey;
    }
}
