using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI;
using ZenviRen.Protocol;
namespace ZenviRen.DuelScene {
    /// <summary>
    /// ハンド表示カードの操作可能権限種類
    /// </summary>
    public enum HandModulePermissionType {
        /// <summary>
        /// 0, so every unset field already holds DetailCardPopup.
        /// </summary>
        DetailCardPopup,
        ScrollView
    }
}
