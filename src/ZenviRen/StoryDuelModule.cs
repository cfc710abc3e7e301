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
    /// <summary>
    /// The duel of a campaign stage, a special mission or a trial stage: a scenario duel whose end
    /// is reported through StoryModule. A special mission's sub-objectives are checked after every
    /// action and give the stars of a win.
    /// </summary>
    class StoryDuelModule : ScenarioDuelModule
    {
        public override void StartDuel()
        {
            SetupSubObjectives();
            base.StartDuel();
        }

        public override void AddDuelAction(IDuelAction duelAction)
        {
            base.AddDuelAction(duelAction);
            CheckSubObjectives();
        }

        /// <summary>
        /// Win and Lose finish the stage with the stars won; any other result cancels it.
        /// </summary>
        public override void Finish(PVPResult result, Action success, Action failed)
        {
            var storyModule = StoryModule.GetInstance();
            var difficulty = Duel.DuelType == DuelType.SpecialMission
                ? DB.SpecialMissionDataManager.GetStageDifficultyByID(Duel.StageID)
                : StageDifficulty.Normal;
            var finishRecord = Duel.CreateFinishRecord();

            if (result == PVPResult.Win || result == PVPResult.Lose)
            {
                var stars = GetStars(result == PVPResult.Win);
                // Kept for the result screen, which shows the sub-objectives won.
                storyModule.PushSubQuest(Duel.StageID, stars);
                storyModule.Finish(Duel.DuelType, difficulty, Duel.StageID, finishRecord, stars, success, failed);
            }
            else
            {
                storyModule.Cancel(Duel.DuelType, difficulty, finishRecord, success, failed);
            }
        }

        SpecialMissionDuelSceneParameter GetMissionParameter()
        {
            var mainModule = Melvezo.GameSystem.FindModule<DuelSceneMainModule>();
            return mainModule == null ? null : mainModule.DuelSceneParameter as SpecialMissionDuelSceneParameter;
        }

        /// <summary>
        /// A mission without sub-objective data keeps the parameter's empty list.
        /// </summary>
        void SetupSubObjectives()
        {
            var missionParameter = GetMissionParameter();
            if (missionParameter == null || !DB.SubObjectiveDataRepository.Contains(Duel.StageID))
                return;

            var subObjectives = new List<SubObjectiveBase>();
            foreach (SubObjectiveData data in DB.SubObjectiveDataRepository.GetDatas(Duel.StageID))
            {
                string typeFullName = String.Format("{0}.{1}", typeof(SubObjectiveBase).Namespace, data.Type);
                Type type = Type.GetType(typeFullName, true);
                subObjectives.Add((SubObjectiveBase)Activator.CreateInstance(type, data.SubObjectiveID, data.GetValues()));
            }
            missionParameter.SetSubObjectives(subObjectives.ToArray());
        }

        void CheckSubObjectives()
        {
            var missionParameter = GetMissionParameter();
            if (missionParameter == null)
                return;

            bool wasSuccess = false;
            foreach (var subObjective in missionParameter.SubObjectives)
                wasSuccess |= subObjective.Check(Duel);

            if (wasSuccess)
            {
                var results = new List<SubObjectiveResult>(missionParameter.SubObjectives.Length);
                foreach (var subObjective in missionParameter.SubObjectives)
                {
                    results.Add(subObjective.Result);
                    if (subObjective.Result != SubObjectiveResult.Success)
                        break;
                }

                var msg = new ObjectiveController.SetSubObjectiveStatusMessage();
                msg.Results = results.ToArray();
                msg.Dispatch();
            }
        }

        /// <summary>
        /// Three stars: on a win, one per sub-objective achieved, in order; otherwise none.
        /// </summary>
        List<bool> GetStars(bool isWin)
        {
            var stars = new List<bool> { false, false, false };
            var missionParameter = GetMissionParameter();
            if (isWin && missionParameter != null)
            {
                var subObjectives = missionParameter.SubObjectives;
                for (int i = 0; i < Math.Min(stars.Count, subObjectives.Length); i++)
                    stars[i] = subObjectives[i].Result == SubObjectiveResult.Success;
            }
            return stars;
        }
    }
}
