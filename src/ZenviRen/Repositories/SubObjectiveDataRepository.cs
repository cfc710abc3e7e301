using System.Collections.Generic;
using System.Linq;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The stages' sub-objectives by ID.
    /// </summary>
    public class SubObjectiveDataRepository
    {
        private readonly Dictionary<int, SubObjectiveData> subObjectiveDataTable;

        public SubObjectiveDataRepository()
        {
            subObjectiveDataTable = BundleResources.LoadEncodedJson<Dictionary<int, SubObjectiveData>>("Data/SubObjectiveData")
                                    ?? new Dictionary<int, SubObjectiveData>();
        }

        /// <summary>
        /// Whether the stage has sub-objectives.
        /// </summary>
        public bool Contains(int stageID)
        {
            return subObjectiveDataTable.Values.Any(x => x.StageID == stageID);
        }

        /// <summary>
        /// The stage's sub-objectives in ID order; empty for a stage with none.
        /// </summary>
        public SubObjectiveData[] GetDatas(int stageID)
        {
            return subObjectiveDataTable.Values.Where(x => x.StageID == stageID).OrderBy(x => x.SubObjectiveID).ToArray();
        }

        public SubObjectiveData Get(int subObjectiveID)
        {
            return subObjectiveDataTable[subObjectiveID];
        }

        public List<int> GetAllStageIDs()
        {
            return subObjectiveDataTable.Values.Select(x => x.StageID).Distinct().OrderBy(x => x).ToList();
        }
    }
}
