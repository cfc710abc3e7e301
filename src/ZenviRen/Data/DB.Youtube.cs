/*
 * Gives the partial LoadYoutubeTable a body, so LoadAppTables builds YoutubeDataRepository during
 * PreAssetBundleInit.
 */
namespace ZenviRen.Data
{
    public static partial class DB
    {
        public static YoutubeDataRepository YoutubeDataRepository { get; private set; }

        static partial void LoadYoutubeTable()
        {
            YoutubeDataRepository = new YoutubeDataRepository();
        }
    }
}
