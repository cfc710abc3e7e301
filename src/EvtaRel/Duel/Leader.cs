using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    /// <summary>
    /// A player's leader: its name, the HP it adds to the player and whether its skill may fire.
    /// LeaderSkillParameter, when set, replaces the parameters of the leader's skill triggers.
    /// </summary>
    public class Leader : ICloneable
    {
        [JsonConstructor]
        public Leader(string name, int defaultLeaderHp, bool leaderSkillUsable, Dictionary<string, string> leaderSkillParameter)
        {
            Name = name;
            DefaultLeaderHp = defaultLeaderHp;
            LeaderSkillUsable = leaderSkillUsable;
            LeaderSkillParameter = leaderSkillParameter;
        }

        [JsonProperty] public string Name { get; private set; }
        [JsonProperty] public int DefaultLeaderHp { get; private set; }
        [JsonProperty] public bool LeaderSkillUsable { get; set; }
        [JsonProperty] public Dictionary<string, string> LeaderSkillParameter { get; private set; }

        /// <summary>
        /// Whether the named leader skill belongs to this leader and may fire.
        /// </summary>
        public bool CheckLeaderSkillUsable(string leaderName)
        {
            return LeaderSkillUsable && Name == leaderName;
        }

        public object Clone()
        {
            return new Leader(Name, DefaultLeaderHp, LeaderSkillUsable,
                LeaderSkillParameter == null ? null : new Dictionary<string, string>(LeaderSkillParameter));
        }
    }
}
