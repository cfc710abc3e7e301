using Newtonsoft.Json;

namespace ZenviRen.Data
{
    /// <summary>
    /// One leader row, looked up by leader card name. LeaderValue1 to 3 fill the leader skill
    /// description and the logic leader's skill. OriginalName names the leader a variant is made
    /// from, and stays null for an original leader.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class LeaderData
    {
        public string Name;
        public string DescKey;
        public int DefaultHp;
        public string LeaderValue1;
        public string LeaderValue2;
        public string LeaderValue3;
        public bool LeaderSkillUsable;
        public string OriginalName;
    }
}
