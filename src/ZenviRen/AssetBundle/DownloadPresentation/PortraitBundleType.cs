/*
 * Portrait bundle kinds; Character is 0 and the default, BG is 1.
 */
namespace ZenviRen.AssetBundle.DownloadPresentation
{
    /// <summary>
	/// サーバから受け取るのはジャンル名の文字列で区別はアセットバンドル名でしているので実装依存になりそう
	/// </summary>
	public enum PortraitBundleType
    {
        Character,
        BG,
    }
}
