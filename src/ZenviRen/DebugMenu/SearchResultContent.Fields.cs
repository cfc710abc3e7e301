/*
 * Holds the Text control of one search result row.
 */
using UnityEngine.UI;

namespace ZenviRen.DebugMenu
{
    partial class SearchResultContent
    {
        Text characterName;
    }
}
