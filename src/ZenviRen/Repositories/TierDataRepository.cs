/*
 * Keeps a tier table loaded from a JSON path and sorted once by the Index selector at
 * construction. Subclasses supply only the path and the name and Index selectors, and every lookup
 * scans the sorted list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxmeZa;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// A table of tiers, kept in Index order from the lowest tier. A tier is found by its name or
    /// its Index; either gives null when no tier matches.
    /// </summary>
    public class TierDataRepository<T> where T : class
    {
        private readonly List<T> tiers;
        private readonly Func<T, string> nameOf;
        private readonly Func<T, int> indexOf;

        protected TierDataRepository(string path, Func<T, string> nameOf, Func<T, int> indexOf)
        {
            this.nameOf = nameOf;
            this.indexOf = indexOf;
            // OrderBy is stable, so tiers that share an Index keep their file order; a null load
            // gives an empty list.
            tiers = (BundleResources.LoadEncodedJson<List<T>>(path) ?? new List<T>()).OrderBy(indexOf).ToList();
        }

        public T Find(string name)
        {
            // A linear scan, so with duplicate names the lowest Index wins.
            return tiers.FirstOrDefault(x => nameOf(x) == name);
        }

        public T Find(int index)
        {
            // An Index with no tier gives null, e.g. Find(7) on Indexes 0 to 5.
            return tiers.FirstOrDefault(x => indexOf(x) == index);
        }

        public List<T> GetAllValues()
        {
            // Hands out the table's own list, so any change a caller makes also changes later
            // lookups.
            return tiers;
        }
    }

    public class CompetitiveArenaDataRepository : TierDataRepository<Data.CompetitiveArenaData>
    {
        public CompetitiveArenaDataRepository()
            : base("Data/CompetitiveArenaData", x => x.Name, x => x.Index)
        {
        }
    }

    public class PVPMainRuleLaboratoryDataRepository : TierDataRepository<Data.PVPMainRuleLaboratoryData>
    {
        public PVPMainRuleLaboratoryDataRepository()
            : base("Data/PVPMainRuleLaboratoryData", x => x.Name, x => x.Index)
        {
        }
    }

    public partial class PVPTierDataRepository : TierDataRepository<Data.PVPTierData>
    {
        public PVPTierDataRepository()
            : base("Data/PVPTierData", x => x.Name, x => x.Index)
        {
        }
    }
}
