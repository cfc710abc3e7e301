using System.Collections.Generic;
using Melvezo;
using ZenviRen.Data;
using ZenviRen.Presentation;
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

        /// <summary>
        /// The last hiding of a leader's HP, kept to be shown again on a resumed duel.
        /// </summary>
        public SetLeaderHideHpMessage SetLeaderHideHpMessage;

        /// <summary>
        /// The objective board's messages, in the order shown, kept to be shown again on a
        /// resumed duel.
        /// </summary>
        readonly List<SetObjectiveControllerMessage> objectiveControllerMessages = new List<SetObjectiveControllerMessage>();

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

        public void AddObjectiveControllerMessage(SetObjectiveControllerMessage msg)
        {
            objectiveControllerMessages.Add(msg);
        }

        /// <summary>
        /// Shows again, on a resumed duel, the messages kept: the objective board's, then the
        /// hiding of a leader's HP.
        /// </summary>
        public virtual void RecoverMessage()
        {
            // Dispatching them adds them to the list again, so the kept ones are taken first.
            var messages = new List<SetObjectiveControllerMessage>(objectiveControllerMessages);
            objectiveControllerMessages.Clear();
            foreach (var msg in messages)
                msg.Dispatch();

            if (SetLeaderHideHpMessage != null)
                SetLeaderHideHpMessage.Dispatch();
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
        /// <summary>
        /// The stage had never been cleared when the duel was made.
        /// </summary>
        public bool NeverClearedBefore { get; private set; }

        public CampaignDuelSceneParameter(string myName, string opponentName, int stageId)
            : base(myName, opponentName, stageId)
        {
            var query = new StoryHistoryModule.GetMaxFinishedQuery(EvtaRel.Duel.DuelType.CampaignStage);
            NeverClearedBefore = !query.Query() || query.LastID < stageId;
        }

        public CampaignStageData StageData
        {
            get { return DB.CampaignStageDataManager.GetStageDataByID(StageId); }
        }
    }

    public class SpecialMissionDuelSceneParameter : DuelSceneParameter
    {
        public SubObjectiveBase[] SubObjectives { get; private set; } = new SubObjectiveBase[0];

        /// <summary>
        /// The mission's last texts on the board, kept to be shown again on a resumed duel.
        /// </summary>
        public ShowMissionMessage ShowMissionMessage;
        public SetWaveProgressMessage SetWaveProgressMessage;
        public BriefingMissionInfoMessage BriefingMessage;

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

        /// <summary>
        /// The mission's texts come back before the rest.
        /// </summary>
        public override void RecoverMessage()
        {
            if (ShowMissionMessage != null)
                ShowMissionMessage.Dispatch();
            if (BriefingMessage != null)
                BriefingMessage.Dispatch();
            if (SetWaveProgressMessage != null)
                SetWaveProgressMessage.Dispatch();

            base.RecoverMessage();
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
