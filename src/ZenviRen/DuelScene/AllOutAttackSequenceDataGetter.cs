using System.Collections.Generic;
using System.Globalization;
using IxmeZa;
using Melvezo;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The all-out attack's sequence data, per side (my leader's attack or the opponent's): each
    /// prefab's path and length, the extra values, and the group cut-in's length per number of
    /// attackers. Read from Data/AllOutAttackSequenceData on first use; what it leaves out is empty
    /// and takes no time.
    /// </summary>
    public class AllOutAttackSequenceDataGetter
    {
        public class PrefabData
        {
            public string PrefabPath = string.Empty;
            public float Duration;
        }

        public class SideData
        {
            public Dictionary<AllOutAttackSequencePrefabType, PrefabData> Prefabs = new Dictionary<AllOutAttackSequencePrefabType, PrefabData>();
            public Dictionary<AllOutAttackExtraKeyType, string> Extras = new Dictionary<AllOutAttackExtraKeyType, string>();
            public Dictionary<int, float> GroupCutInDurations = new Dictionary<int, float>();
        }

        public class SequenceData
        {
            public SideData My = new SideData();
            public SideData Opponent = new SideData();
        }

        /// <summary>
        /// An extra value as the data writes it.
        /// </summary>
        public class ExtraValue
        {
            private readonly string value;

            public ExtraValue(string value)
            {
                this.value = value;
            }

            /// <summary>
            /// defaultValue for a value that is missing or no number.
            /// </summary>
            public float GetFloat(float defaultValue = 0f)
            {
                float result;
                return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
            }

            /// <summary>
            /// The value as the data writes it; empty when missing.
            /// </summary>
            public string GetString()
            {
                return value ?? string.Empty;
            }
        }

        private static SequenceData data;

        private static SideData GetSide(bool isMyLeader)
        {
            if (data == null)
            {
                data = BundleResources.LoadEncodedJson<SequenceData>("Data/AllOutAttackSequenceData") ?? new SequenceData();
            }

            return isMyLeader ? data.My : data.Opponent;
        }

        public float GetDuration(AllOutAttackSequencePrefabType type, bool isMyLeader)
        {
            var prefab = GetSide(isMyLeader).Prefabs.GetOrDefault(type);
            return prefab == null ? 0f : prefab.Duration;
        }

        public string GetPrefabPath(AllOutAttackSequencePrefabType type, bool isMyLeader)
        {
            var prefab = GetSide(isMyLeader).Prefabs.GetOrDefault(type);
            return prefab == null ? string.Empty : prefab.PrefabPath;
        }

        public ExtraValue GetExtraKey(AllOutAttackExtraKeyType key, bool isMyLeader)
        {
            return new ExtraValue(GetSide(isMyLeader).Extras.GetOrDefault(key));
        }

        public float GetGroupCutInDuration(int numAttackers, bool isMyLeader)
        {
            return GetSide(isMyLeader).GroupCutInDurations.GetOrDefault(numAttackers, 0f);
        }
    }
}
