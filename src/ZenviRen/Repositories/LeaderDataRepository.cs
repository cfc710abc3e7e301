using System.Collections.Generic;
using EvtaRel.Duel;
using IxmeZa;
using Melvezo;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// Every leader row, keyed by leader card name. A name missing from the table gives null.
    /// </summary>
    public partial class LeaderDataRepository
    {
        private readonly Dictionary<string, LeaderData> leaderDataTable;

        public LeaderDataRepository()
        {
            leaderDataTable = BundleResources.LoadEncodedJson<Dictionary<string, LeaderData>>("Data/LeaderData");
            LoadViewTables();
        }

        public LeaderData Find(string name)
        {
            LeaderData leaderData;
            return name != null && leaderDataTable.TryGetValue(name, out leaderData) ? leaderData : null;
        }

        /// <summary>
        /// The names of every leader row.
        /// </summary>
        public IEnumerable<string> GetAllNames()
        {
            return leaderDataTable.Keys;
        }

        /// <summary>
        /// The duel's leader. skillParameter, when not null, replaces the parameters of the
        /// leader's skill.
        /// </summary>
        public Leader CreateLogicLeader(string name, int defaultHp, bool leaderSkillUsable, Dictionary<string, string> skillParameter)
        {
            return new Leader(name, defaultHp, leaderSkillUsable, skillParameter);
        }

        /// <summary>
        /// The leader's skill values 1 to 3, in order, leaving out empty ones. Empty for a name
        /// with no row.
        /// </summary>
        public List<string> GetLeaderTriggerValue(string name)
        {
            var values = new List<string>();
            var leaderData = Find(name);
            if (leaderData != null)
            {
                foreach (var value in new[] { leaderData.LeaderValue1, leaderData.LeaderValue2, leaderData.LeaderValue3 })
                {
                    if (!value.IsNullOrEmpty())
                    {
                        values.Add(value);
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// The leader a variant is made from, or the name itself for an original leader or an
        /// unknown name.
        /// </summary>
        public string GetOriginalLeaderName(string name)
        {
            var leaderData = Find(name);
            return leaderData != null && !leaderData.OriginalName.IsNullOrEmpty() ? leaderData.OriginalName : name;
        }

        /// <summary>
        /// True for the player characters, the leaders that take the user's own name.
        /// </summary>
        public bool IsPlayerCharacterName(string name)
        {
            return name != null && (name.StartsWith("PlayerMale") || name.StartsWith("PlayerFemale"));
        }
    }
}
