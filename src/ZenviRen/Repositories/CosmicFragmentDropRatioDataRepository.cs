using System.Collections.Generic;
using IxmeZa;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The turn-by-cosmic-fragment table that a duel's TurnByCosmicFragmentTable wraps: from the
    /// turn given as key on, that many cosmic fragments drop when a turn begins.
    /// </summary>
    public class CosmicFragmentDropRatioDataRepository
    {
        public CosmicFragmentDropRatioDataRepository()
        {
            Table = BundleResources.LoadEncodedJson<Dictionary<int, int>>("Data/CosmicFragmentDropRatioData");
        }

        public Dictionary<int, int> Table { get; private set; }
    }
}
