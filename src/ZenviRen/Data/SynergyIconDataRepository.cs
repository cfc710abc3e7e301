using System.Collections.Generic;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.Data
{
    /// <summary>
    /// The synergies' icons, one picture per place they are shown in, by synergy name.
    /// </summary>
    public class SynergyIconDataRepository
    {
        public enum Type
        {
            DetailCard,
        }

        private readonly Dictionary<string, Dictionary<Type, string>> iconPathTable;

        public SynergyIconDataRepository()
        {
            iconPathTable = BundleResources.LoadEncodedJson<Dictionary<string, Dictionary<Type, string>>>("Data/SynergyIconData")
                            ?? new Dictionary<string, Dictionary<Type, string>>();
        }

        /// <summary>
        /// Null for a synergy with no icon of that type.
        /// </summary>
        public Sprite GetSprite(string synergy, Type type)
        {
            Dictionary<Type, string> paths;
            string path;
            if (synergy == null || !iconPathTable.TryGetValue(synergy, out paths) || !paths.TryGetValue(type, out path))
                return null;
            return BundleResources.Load<Sprite>(path);
        }
    }
}
