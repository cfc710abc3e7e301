using System.Collections.Generic;
namespace ZenviRen.AssetBundle
{
	/// <summary>
	/// アセットバンドルリストから、キャンペーンで利用できるアセットバンドルを取得する実装です。
	/// </summary>
	public interface ValidAssetBundleRepository
	{
		/// <summary>
		/// UsableCampaignBundles配下のファイル一覧をロードし、foundを更新します。
		/// </summary>
		void Update();
		/// <summary>
		/// foundを、フィルタして取り出します。
		/// </summary>
		List<string> ValidAssetBundleNames();
	}
}
