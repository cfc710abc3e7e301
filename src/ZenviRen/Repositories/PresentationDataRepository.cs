using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The duel's presentation values; Data is null when the table is missing.
    /// </summary>
    public class PresentationDataRepository
    {
        public PresentationData Data { get; private set; }

        public PresentationDataRepository()
        {
            Data = BundleResources.LoadEncodedJson<PresentationData>("Data/PresentationData");
        }
    }
}
