using ZenviRen.Data;
using ZenviRen.UI;
using EvtaRel;
using System.Collections.Generic;

namespace ZenviRen.DeckEditor
{
    /// <summary>
    /// デッキエディットで管理している様々な情報を制御するIF
    /// </summary>
    public interface IDeckEditorHelper
    {
        /// <summary>
        /// デッキエディターが表示するデッキのタイプ
        /// </summary>
        DeckType DeckType { get; }
        /// <summary>
        /// ユーザーが所持しているカードの一覧を取得(無ければ空リストを返す) ※ユーザー情報はこっちで処理
        /// </summary>
        List<CardElement> GetBinderList();
        /// <summary>
        /// ユーザーが所持しているリーダーの一覧を取得
        /// </summary>
        List<LeaderData> GetLeaderList();
        /// <summary>
        /// 表示に利用するフィルター
        /// </summary>
        List<FilterType> UsedFilterList { get; }
        /// <summary>
        /// 各ヘルパー用のフィルターデータロード処理
        /// </summary>
        FilterData LoadFilterData();
        /// <summary>
        /// 各ヘルパー用のフィルターデータ保存処理
        /// </summary>
        void SaveFilterData(FilterData filterData);
        /// <summary>
        /// ソート設定のロード処理
        /// </summary>
        SortType LoadSortData();
        /// <summary>
        /// ソート設定の保存処理
        /// </summary>
        void SaveSortData(SortType sortType);
        /// <summary>
        /// カード上昇ボタンを表示するかどうか
        /// </summary>
        bool ViewUpgradeButton { get; }
        /// <summary>
        /// カード分解ボタンを表示するかどうか
        /// </summary>
        bool ViewDecomposeButton { get; }
        /// <summary>
        /// カード情報ボタンを表示するかどうか
        /// </summary>
        bool VIewGetInfoButton { get; }

    }
}
