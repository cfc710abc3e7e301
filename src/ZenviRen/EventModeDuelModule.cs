/*
 * Runs event-mode stages. Before the normal start, it builds the stage's sub-objectives by
 * reflection, shows the translated stage title and resets the objective display. Every action
 * submitted afterwards re-checks the sub-objectives and publishes their results. On a win or a
 * loss, their successes become up to three stars sent with the finish record; other results cancel
 * the stage. The sub-objectives live on the EventModeDuelSceneParameter held by
 * DuelSceneMainModule, so StartDuel, CheckSubObjectives and GetStars all read the same array.
 */
using System;
using System.Collections.Generic;
using ZenviRen.DuelScene;
using ZenviRen.Protocol;
using ZenviRen.UI;
using EvtaRel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel;
using ZenviRen.Data;

namespace ZenviRen
{
    class EventModeDuelModule : ScenarioDuelModule
    {
        public override void StartDuel()
        {
            DuelSceneMainModule mainModule = Melvezo.GameSystem.FindModule<DuelSceneMainModule>();
            EventModeDuelSceneParameter duelSceneParameter = (EventModeDuelSceneParameter)mainModule.DuelSceneParameter;
            // Sub-objectives are created before the first AddDuelAction below, because this
            // class's AddDuelAction checks them after every action.
            SetupSubObjectives(duelSceneParameter);

            var stageData = ZenviRen.Data.DB.EventModeDataRepository.GetStageData(Duel.StageID);

            var attribute = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText(stageData.TitleKey);
            var action = new DuelActionSetObjectiveControllerScript(Duel.MyPlayerNo, ObjectiveControllerType.StageNumber,
                attribute, true);
            this.AddDuelAction(action);

            var setMsg = new ObjectiveController.SetSubObjectiveStatusMessage();
            // The reset message carries one entry holding the default SubObjectiveResult value.
            setMsg.Results = new SubObjectiveResult[1];
            setMsg.Dispatch();

            base.StartDuel();
        }

        public override void Finish(PVPResult result, Action success, Action failed)
        {
            EventModeModule eventModeModule = Melvezo.GameSystem.FindModule<EventModeModule>();

            var finishRecord = Duel.CreateFinishRecord();

            // Win and Lose report the stage with stars; any other result goes through Cancel
            // without stars.
            if (result == PVPResult.Win || result == PVPResult.Lose)
            {
                var stars = GetStars(result == PVPResult.Win);
                eventModeModule.Finish(Duel.StageID, finishRecord, stars, success, failed);
            }
            else
            {
                eventModeModule.Cancel(finishRecord, success, failed);
            }
        }

        public override void AddDuelAction(IDuelAction duelAction)
        {
            base.AddDuelAction(duelAction);
            CheckSubObjectives();
        }

        private void SetupSubObjectives(EventModeDuelSceneParameter duelSceneParameter)
        {
            if (!ZenviRen.Data.DB.SubObjectiveDataRepository.Contains(Duel.StageID))
            {
                return;
            }
            List<SubObjectiveBase> subObjectives = new List<SubObjectiveBase>();

            SubObjectiveData[] datas = ZenviRen.Data.DB.SubObjectiveDataRepository.GetDatas(Duel.StageID);

            foreach (SubObjectiveData data in datas)
            {
                // Each data Type names a class in SubObjectiveBase's namespace; GetType with
                // throwOnError set to true throws when no such class exists, and the class needs a
                // constructor that takes the id and the values.
                string typeFullName = String.Format("{0}.{1}", typeof(SubObjectiveBase).Namespace, data.Type);
                Type type = Type.GetType(typeFullName, true);

                SubObjectiveBase subObjective =
                    (SubObjectiveBase)Activator.CreateInstance(type, data.SubObjectiveID, data.GetValues());

                subObjectives.Add(subObjective);
            }
            duelSceneParameter.SetSubObjectives(subObjectives.ToArray());
        }

        private void CheckSubObjectives()
        {
            DuelSceneMainModule mainModule = Melvezo.GameSystem.FindModule<DuelSceneMainModule>();
            EventModeDuelSceneParameter duelSceneParameter = (EventModeDuelSceneParameter)mainModule.DuelSceneParameter;
            SubObjectiveBase[] subObjectives = duelSceneParameter.SubObjectives;

            bool wasSuccess = false;
            foreach (var subObjective in subObjectives)
            {
                // The non-short-circuit |= makes every Check run, even after one has already
                // succeeded.
                wasSuccess |= subObjective.Check(Duel);
            }

            if (wasSuccess)
            {
                // Results are published in order, up to and including the first one that is not
                // Success; with Success, Fail, Success the message carries only Success and Fail.
                List<SubObjectiveResult> results = new List<SubObjectiveResult>(subObjectives.Length);
                foreach (var subObjective in subObjectives)
                {
                    results.Add(subObjective.Result);
                    if (subObjective.Result != SubObjectiveResult.Success)
                    {
                        break;
                    }
                }

                var msg = new ObjectiveController.SetSubObjectiveStatusMessage();
                msg.Results = results.ToArray();
                msg.Dispatch();
            }
        }

        private List<bool> GetStars(bool isWin)
        {
            var stars = new List<bool>
            {
                false, false, false
            };

            if (isWin)
            {
                DuelSceneMainModule mainModule = Melvezo.GameSystem.FindModule<DuelSceneMainModule>();
                EventModeDuelSceneParameter duelSceneParameter = (EventModeDuelSceneParameter)mainModule.DuelSceneParameter;
                SubObjectiveBase[] subObjectives = duelSceneParameter.SubObjectives;

                // Only the first three sub-objectives count; with two sub-objectives where only
                // the first succeeds, the stars are true, false, false, and a loss keeps all three
                // false.
                for (int i = 0; i < Math.Min(stars.Count, subObjectives.Length); i++)
                {
                    stars[i] = subObjectives[i].Result == SubObjectiveResult.Success;
                }
            }

            return stars;
        }
    }
}
