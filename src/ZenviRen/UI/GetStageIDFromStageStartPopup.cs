/*
 * Query whose reply field returns a stage ID.
 */
using Melvezo;

namespace ZenviRen.UI
{
    public class GetStageIDFromStageStartPopup : QueryBase
    {
        [QueryReply]
        public int StageID;
    }
}
