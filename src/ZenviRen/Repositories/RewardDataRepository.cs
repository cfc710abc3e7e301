using System.Collections.Generic;
using IxmeZa;
using ZenviRen.Data;
using ZenviRen.UI;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The reward table by reward name (a stage's FirstWinReward, a tier's reward, a collection's
    /// "_Repeat" and "_Complete" rewards...).
    /// </summary>
    public class RewardDataRepository
    {
        private readonly Dictionary<string, RewardData> rewardDataTable;

        public RewardDataRepository()
        {
            rewardDataTable = BundleResources.LoadEncodedJson<Dictionary<string, RewardData>>("Data/RewardData")
                              ?? new Dictionary<string, RewardData>();
        }

        /// <summary>
        /// Null for a name with no row.
        /// </summary>
        public RewardData GetRewardData(string name)
        {
            RewardData rewardData;
            return name != null && rewardDataTable.TryGetValue(name, out rewardData) ? rewardData : null;
        }

        /// <summary>
        /// The products of the reward, or null for a name with no row.
        /// </summary>
        public List<ProductData> GetAvilableRewardList(string name)
        {
            var rewardData = GetRewardData(name);
            return rewardData == null ? null : rewardData.ToAvailableList();
        }
    }
}
