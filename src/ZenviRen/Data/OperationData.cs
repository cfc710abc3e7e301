/*
 * Operation stage whose clear state starts from StageClearData(0) and whose UserName is filled
 * from the opponent decks.
 */
namespace ZenviRen.Data
{
    public class OperationData : StageDataBase
    {
        private OperationData()
        {
            ClearData = new StageClearData(0);
        }

        public string UserName { get; set; }
    }
}
