using UnityEngine;

namespace ZenviRen.UI.Guild
{
public partial class GuildLevelScrollItem
{
    /// <summary>
    /// The samples of a rarity's request counter (the row's last one without a divider).
    /// </summary>
    [SerializeField] GameObject cardItem;
    [SerializeField] GameObject cardItemLast;
}
}
