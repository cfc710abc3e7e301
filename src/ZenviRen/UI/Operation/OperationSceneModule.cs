/*
 * Drives the trial screen. On registration it has OperationDataManager load the stage data and
 * pushes a history entry. Once the data is ready, it sends the view the table, reset date and
 * resettable flag. A reset request reloads the data, and a start request builds a duel from the
 * stage with the given ID.
 */
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using Melvezo;

namespace ZenviRen.UI.Operation
{
    /// <summary>
    /// The trial screen (state Operation): the ladder of opponents of the current period, from
    /// the server, and the duel of the stage chosen.
    /// </summary>
    public class OperationSceneModule : Module
    {
        [SceneObject("OperationCanvas/OperationSceneView")]
        OperationSceneView operationSceneView;

        public override void OnRegistered()
        {
            // InitView is the callback, so the view is filled from the manager's data only when
            // InitStage calls it back.
            OperationDataManager.InitStage(InitView);

            new UIHistoryModule.PushHistory
            {
                Name = "Operation",
                NameKey = "Text/UIHistory/UIHistoryData/Name/Operation",
            }.Dispatch();
        }

        void InitView()
        {
            new OperationMessage.InitStageCall
            {
                Data = OperationDataManager.OperationDataTable,
                ResetDate = OperationDataManager.ResetDate,
                IsResettable = OperationDataManager.IsResettable,
            }.Dispatch();
        }

        [Handler]
        void OnHandle(OperationMessage.ResetStageCall msg)
        {
            // Reuses InitView, so a reset refreshes the view the same way as the first load.
            OperationDataManager.ResetStage(InitView);
        }

        [Handler]
        void OnHandle(OperationMessage.StartDuelCall msg)
        {
            DuelFactory.CreateDuel(OperationDataManager.GetOperationDataByID(msg.ID));
        }
    }
}
