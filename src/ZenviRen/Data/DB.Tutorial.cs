/*
 * Declares TutorialDataRepository, which LoadAppTables sets during PreAssetBundleInit.
 */
using ZenviRen.Repositories;

namespace ZenviRen.Data
{
    public static partial class DB
    {
        public static TutorialDataRepository TutorialDataRepository { get; private set; }
    }
}
