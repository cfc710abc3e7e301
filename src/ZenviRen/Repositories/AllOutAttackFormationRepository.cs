using System.Collections.Generic;
using IxmeZa;
using ZenviRen.DuelScene;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The all-out attack formations, keyed by formation ID.
    /// </summary>
    public class AllOutAttackFormationRepository
    {
        private readonly Dictionary<string, AllOutAttackFormation> formationTable;

        public AllOutAttackFormationRepository()
        {
            formationTable = BundleResources.LoadEncodedJson<Dictionary<string, AllOutAttackFormation>>("Data/AllOutAttackFormationData")
                             ?? new Dictionary<string, AllOutAttackFormation>();
        }

        /// <summary>
        /// Null for a formation with no row.
        /// </summary>
        public AllOutAttackFormation GetFormation(AllOutAttackFormationID formationID)
        {
            AllOutAttackFormation formation;
            return formationTable.TryGetValue(formationID.ID, out formation) ? formation : null;
        }
    }
}
