/*
 * Maps between duel types, stage ID ranges and the story key strings used by server data and
 * calls. A stage ID encodes its mode in the hundred-thousands digit. FindStageType reads that
 * digit to pick a duel type, and ConvertStageTypeToString builds the key from the type and
 * difficulty. The remaining methods get stage data or the after-comics name from the end-of-duel
 * message by casting its scene parameter to the mode's type.
 */
using System;
using System.Text;
using System.Linq;
using Melvezo;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using EvtaRel.Duel;

namespace ZenviRen
{
    public static class StoryModeConverter
    {
        /// <summary>
        /// Each value is the base ID for a mode. There is no mode at 5_00000.
        /// </summary>
        public enum StageMode
        {
            Campaign = 1_00000,
            SpecialOps = 2_00000,
            Operation = 3_00000,
            EventMode = 4_00000,
            InfinityMode = 6_00000
        }

        /// <summary>
        /// Campaign with stage 12 gives 100012.
        /// </summary>
        public static int GetStageModeIndex(StageMode mode, int stageNumber)
        {
            return (int)mode + stageNumber;
        }

        public static string FindStageType(int stageID)
        {
            // Integer division by 100000 reads the mode: 100012 gives 1 and 212345 gives 2.
            int mode = stageID / (int)StageMode.Campaign;

            switch (mode)
            {
                case 1:
                    return StoryModeConverter.ConvertStageTypeToString(DuelType.CampaignStage);

                case 2:
                    // Only special missions carry a difficulty, which is looked up from the stage
                    // ID, so a hard mission yields special_hard.
                    StageDifficulty difficulty = SpecialMissionDataManager.GetStageDifficultyByID(stageID);
                    return StoryModeConverter.ConvertStageTypeToString(DuelType.SpecialMission, difficulty);

                case 3:
                    return StoryModeConverter.ConvertStageTypeToString(DuelType.Trial);

                case 4:
	                return StoryModeConverter.ConvertStageTypeToString(DuelType.OriginalStory);
                case 6:
	                return StoryModeConverter.ConvertStageTypeToString(DuelType.Infinity);

                // Unknown modes, such as 5 or an ID below 100000, are logged and return an empty
                // string rather than null.
                default:
                    Trace.Error("FindStageType - Invalid Stage Type {0}", mode);
                    break;
            }
            return string.Empty;
        }

        public static string ConvertStageTypeToString(DuelType type, StageDifficulty difficulty = StageDifficulty.Normal)
        {            
            // Types that IsScripted rejects return null. Scripted types outside the five cases
            // below throw.
            if (type.IsScripted() == false)
            {
                return null;
            }

            StringBuilder builder = new StringBuilder();
            switch (type)
            {
                case DuelType.CampaignStage:
                    builder.Append("story");
                    break;
                case DuelType.SpecialMission:
                    builder.Append("special");
                    break;
                case DuelType.Trial:
                    builder.Append("operation");
                    break;

                case DuelType.OriginalStory:
	                builder.Append("comics");
	                break;
	            case DuelType.Infinity:
		            builder.Append("infinity");
		            break;
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }

            // Normal adds no suffix and Hard adds _hard. Any other difficulty also adds nothing.
            switch (difficulty)
            {
                case StageDifficulty.Normal:
                    break;

                case StageDifficulty.Hard:
                    builder.Append("_");
                    builder.Append(StageDifficulty.Hard.ToString().ToLower());
                    break;
            }

            return builder.ToString();
        }

        public static StageDataBase GetStageData(DuelType duelType, DuelSceneEndModule.DuelEndMessage msg )
        {
            var param = msg.DuelSceneParameter;
            switch (duelType)
            {
                case DuelType.SpecialMission:
                    // Each cast assumes the scene parameter matches the duel type, and a mismatch
                    // throws InvalidCastException. Event and infinity stages are looked up by
                    // stage ID instead, and types not listed return null.
                    var specialMissionParam = (SpecialMissionDuelSceneParameter)param;
                    return specialMissionParam.MissionData;

                case DuelType.CampaignStage:
                    var campaignParam = (CampaignDuelSceneParameter)param;
                    return campaignParam.StageData;

                case DuelType.Trial:
                    var operationParam = (OperationDuelSceneParameter)param;
                    return operationParam.StageData;

                case DuelType.OriginalStory:
                    return EventModeDataRepository.GetStageData(param.StageId);

                case DuelType.Infinity:
	                return InfinityModeDataRepository.GetStageData(param.StageId);

            }
            return null;
        }

       

        public static string GetAfterComicsScene(DuelType duelType, DuelSceneEndModule.DuelEndMessage msg)
        {
            var param = msg.DuelSceneParameter;
            // Only campaign stages have an after-comics scene. Every other type returns null.
            switch (duelType)
            {
                case DuelType.CampaignStage:
                    var campaignParam = (CampaignDuelSceneParameter)param;
                    return campaignParam.StageData.AfterComics;

            }
            return null;
        }
    }
}
