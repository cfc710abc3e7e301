/*
 * One scroll row's card rows, read by RequestCardScrollItem slot index.
 */
using System.Collections.Generic;
using ZenviRen.Protocol;

namespace ZenviRen.UI.Guild
{
    public class RequestCardScrollData : IScrollItemData
    {
        public List<CardRow> CardRowList;
    }
}
