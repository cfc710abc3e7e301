using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// The cutscenes' presentation values; PresentationData is null when the table is missing.
    /// </summary>
    public class CutsceneDataRepository
    {
        public CutscenePresentationData PresentationData { get; private set; }

        public CutsceneDataRepository()
        {
            PresentationData = BundleResources.LoadEncodedJson<CutscenePresentationData>("Data/CutscenePresentationData");
        }
    }
}
