using ZenviRen.Data;
using ZenviRen.Protocol;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// What the duel scene shows beside the duel itself: the two players' names, the stage and the
    /// battlefield image. It comes with SwitchToDuel and stays with DuelSceneMainModule until the
    /// result screen.
    /// </summary>
    public class DuelSceneParameter
    {
        public string MyName;
        public string OpponentName;
        public int StageId;

        /// <summary>
        /// The background to show; null or empty keeps the scene's own.
        /// </summary>
        public string BattlefieldImage;

        public DuelSceneParameter()
        {
        }

        public DuelSceneParameter(int stageId)
        {
            StageId = stageId;
        }

        public DuelSceneParameter(string myName, string opponentName, int stageId)
        {
            MyName = myName;
            OpponentName = opponentName;
            StageId = stageId;
        }

        /// <summary>
        /// Shows again, on a resumed duel, what the scene showed of this parameter when the duel
        /// began; the plain parameter shows nothing of its own.
        /// </summary>
        public virtual void RecoverMessage()
        {
        }
    }

    public class PVPDuelSceneParameter : DuelSceneParameter
    {
        public PVPRoomInfo RoomInfo;

        public PVPDuelSceneParameter(string myName, string opponentName, PVPRoomInfo roomInfo)
            : base(myName, opponentName, 0)
        {
            RoomInfo = roomInfo;
        }
    }

    public class CampaignDuelSceneParameter : DuelSceneParameter
    {
        public CampaignDuelSceneParameter(string myName, string opponentName, int stageId)
            : base(myName, opponentName, stageId)
        {
        }

        public CampaignStageData StageData
        {
            get { return DB.CampaignStageDataManager.GetStageDataByID(StageId); }
        }
    }

    public class SpecialMissionDuelSceneParameter : DuelSceneParameter
    {
        public SubObjectiveBase[] SubObjectives { get; private set; } = new SubObjectiveBase[0];

        public SpecialMissionDuelSceneParameter(string myName, string opponentName, int stageId)
            : base(myName, opponentName, stageId)
        {
        }

        public SpecialMissionData MissionData
        {
            get { return DB.SpecialMissionDataManager.GetMissionDataByID(StageId); }
        }

        public void SetSubObjectives(SubObjectiveBase[] subObjectives)
        {
            SubObjectives = subObjectives;
        }
    }

    public class EventModeDuelSceneParameter : DuelSceneParameter
    {
        public SubObjectiveBase[] SubObjectives { get; private set; } = new SubObjectiveBase[0];

        public EventModeDuelSceneParameter(string myName, string opponentName, int stageId)
            : base(myName, opponentName, stageId)
        {
        }

        public void SetSubObjectives(SubObjectiveBase[] subObjectives)
        {
            SubObjectives = subObjectives;
        }
    }

    public class InfinityDuelSceneParameter : DuelSceneParameter
    {
        public InfinityDuelSceneParameter(string myName, string opponentName, int stageId)
            : base(myName, opponentName, stageId)
        {
        }

        public InfinityStageData StageData
        {
            get { return DB.InfinityModeDataRepository.GetStageData(StageId); }
        }
    }

    public class OperationDuelSceneParameter : DuelSceneParameter
    {
        public OperationDuelSceneParameter(string myName, string opponentName, int stageId)
            : base(myName, opponentName, stageId)
        {
        }

        public OperationData StageData
        {
            get { return DB.OperationDataManager.GetOperationDataByID(StageId); }
        }
    }

    public class ChallengeDuelSceneParameter : DuelSceneParameter
    {
        public class TierInfo
        {
            public string Tier;
            public int Score;
        }

        public TierInfo MyTierInfo;
        public TierInfo OppTierInfo;

        public ChallengeDuelSceneParameter(string myName, string opponentName, TierInfo myTierInfo, TierInfo oppTierInfo)
            : base(myName, opponentName, 0)
        {
            MyTierInfo = myTierInfo;
            OppTierInfo = oppTierInfo;
        }
    }
}
