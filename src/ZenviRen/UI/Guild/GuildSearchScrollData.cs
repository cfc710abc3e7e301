using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    /// <summary>
    /// 길드 검색 데이터 클래스
    /// </summary>
    public class GuildSearchScrollData : IScrollItemData
    {
        /// <summary>
        /// Left null for placeholder rows, which then show EmptyGuild and a disabled button.
        /// </summary>
        public GuildDetailData DetailData;
    } //class : GuildSearchScrollData
} //namespace ZenviRen.UI.Guild
