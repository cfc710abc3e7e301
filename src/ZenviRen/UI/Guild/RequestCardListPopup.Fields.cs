using UnityEngine;

namespace ZenviRen.UI.Guild
{
public partial class RequestCardListPopup
{
    /// <summary>
    /// The samples of a rarity's request counter (the row's last one without a divider), and what shows when no card is listed.
    /// </summary>
    [SerializeField] GameObject cardItem;
    [SerializeField] GameObject cardItemLast;
    [SerializeField] GameObject noResult;
}
}
