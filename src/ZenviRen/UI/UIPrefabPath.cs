/*
 * Holds the path strings of the UI prefabs in one place, grouped into cards, reward widgets and
 * the deck selection item.
 */
using UnityEngine;
using Melvezo;

namespace ZenviRen.UI
{
    /// <summary>
    /// 모듈에서 프리팹을 로딩할 때는 아래 클래스에 등록된 경로를 이용하도록 합니다.
    /// </summary>
    public class UIPrefabPath
    {
        /// <summary>
        /// These are static readonly rather than const, so referencing code reads the value at run
        /// time instead of compiling it in.
        /// </summary>
        public static readonly string CARD_Compact_RT          = "Prefabs/UI/Card/CARD_Compact_RT";
        public static readonly string CARD_Hand_RT             = "Prefabs/UI/Card/CARD_Hand_RT";
                                          
        public static readonly string RewardButton             = "Prefabs/UI/RewardButton";
        public static readonly string RewardIcon               = "Prefabs/UI/RewardIcon";
        public static readonly string RewardSlot_V2            = "Prefabs/UI/RewardSlot_V2";
        public static readonly string RewardSlotButton         = "Prefabs/UI/RewardSlotButton";
        
        public static readonly string DeckSelectItem           = "Prefabs/UI/DeckSelectItem";
    }
}
