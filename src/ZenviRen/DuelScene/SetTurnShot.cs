using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The turn count on the HUD; with the announcement on, the shot waits for it.
    /// </summary>
    public class SetTurnShot : PresentationShotBase
    {
        public SetTurnShot(int turn, bool disableTurnAnnouncement)
        {
            messages.Add(duration, new SetTurnMessage { Turn = turn });
            if (!disableTurnAnnouncement)
            {
                duration += PresentationTimingConstants.SetTurnDuration;
            }
        }
    }

    /// <summary>
    /// Whose turn it is; the duel scene greets the side's turn unless the announcement is off.
    /// </summary>
    public class SetTurnSideShot : PresentationShotBase
    {
        public SetTurnSideShot(PlayerNo playerNo, bool isMyTurn, bool disableTurnAnnouncement)
        {
            messages.Add(duration, new SetTurnSideMessage { Player = playerNo, IsMyTurn = isMyTurn });
            if (!disableTurnAnnouncement)
            {
                duration += PresentationDataRepository.Data.BattlefieldRadar.TurnSideEffectDelay;
            }
        }
    }

    public class StartTurnTimerShot : PresentationShotBase
    {
        public StartTurnTimerShot(bool isMyTurn, float turnTime)
        {
            messages.Add(duration, new StartTurnTimerMessage { IsMyTurn = isMyTurn, TurnTime = turnTime });
        }
    }

    /// <summary>
    /// The turn timer counts down again from the time that was left.
    /// </summary>
    public class RestartTurnTimerShot : StartTurnTimerShot
    {
        public RestartTurnTimerShot(bool isMyTurn, float timeLeft) : base(isMyTurn, timeLeft)
        {
        }
    }

    public class SetDuelFlagShot : PresentationShotBase
    {
        public SetDuelFlagShot(DuelFlag flag, bool value)
        {
            messages.Add(duration, new SetDuelFlagMessage(flag, value));
        }
    }

    public class SetDuelFlagQueueShot : SetDuelFlagShot
    {
        public SetDuelFlagQueueShot(Duel duel, DuelFlag flag, bool value) : base(flag, value)
        {
        }
    }

    /// <summary>
    /// The AI's penalty has no look of its own: the shot shows nothing.
    /// </summary>
    public class SetAIPaneltyShot : PresentationShotBase
    {
    }

    /// <summary>
    /// A presentation the duel asks for by type; the slot machine's start needs nothing more than
    /// its wheels, which the duel scene fills when it starts.
    /// </summary>
    public class SetCustomPresentationShot : PresentationShotBase
    {
        public SetCustomPresentationShot(PresentationType presentationType, Duel duel)
        {
        }
    }

    public class ReportFunnelShot : PresentationShotBase
    {
        public ReportFunnelShot(string funnelInfo)
        {
            messages.Add(duration, new ReportFunnelMessage { FunnelInfo = funnelInfo });
        }
    }

    /// <summary>
    /// The popup holds the presentation: the interrupt begun as the shot is built ends with the
    /// popup's start (StageStartPopup.InitForCampaign).
    /// </summary>
    public class ShowMissionStartPopupShot : PresentationShotBase
    {
        public override float Build()
        {
            Scheduler.BeginInterrupt();
            messages.Add(duration, new ShowMissionStartPopupMessage());
            return duration;
        }
    }

    /// <summary>
    /// A wave starts: its mission shows on a ribbon.
    /// </summary>
    public class StartWaveShot : PresentationShotBase
    {
        public StartWaveShot(string missionText, string stageNumberText, Wave.Number waveNumber)
        {
            messages.Add(duration, new ShowMissionMessage { MissionText = missionText, StageNumberText = stageNumberText });
            duration += PresentationTimingConstants.RibbonDefaultDuration;
        }
    }

    public class ShowRibbonMessageShot : PresentationShotBase
    {
        public ShowRibbonMessageShot(string text)
        {
            messages.Add(duration, new ShowRibbonMessage(text, RibbonMessage.Type.RibbonB_1));
            duration += PresentationTimingConstants.RibbonDefaultDuration;
        }
    }

    public class SetObjectiveControllerShot : PresentationShotBase
    {
        public SetObjectiveControllerShot(ObjectiveControllerType type, string textKey, string text, bool isShow)
        {
            messages.Add(duration, new SetObjectiveControllerMessage { Type = type, TextKey = textKey, Text = text, IsShow = isShow });
        }
    }

    public class SetSlotEffectShot : PresentationShotBase
    {
        public SetSlotEffectShot(List<SlotEnum> slotEnums, SlotFloorEffect floorEffect)
        {
            messages.Add(duration, new SetSlotEffectMessage { TargetSlots = slotEnums, FloorEffect = floorEffect });
        }
    }

    /// <summary>
    /// Shows one of the battlefield's named effects (HideEffectShot hides it).
    /// </summary>
    internal class ShowEffectShot : PresentationShotBase
    {
        public ShowEffectShot(string effectName)
        {
            PresentationMessageBase message = null;

            switch (effectName)
            {
                case "SpikeBreakdown":
                    message = new ShowSpikeBreakdownMessage();
                    break;
                case "FlameBattlefield":
                    message = new ShowFlameBattlefieldMessage();
                    break;
                case "FrozenBattlefield":
                    message = new ShowFrozenBattlefieldMesage();
                    break;
                case "ShowLokiNoiseToCenter":
                    message = new ShowLokiNoiseToCenterMesage();
                    break;

                default:
                    Debug.LogError("ShowEffectShot - no effect of that name.");
                    return;
            }

            this.messages.Add(this.duration, message);
        }
    }

    /// <summary>
    /// The turn's radar sweeps the side's half of the board, showing each slot's resources.
    /// </summary>
    public class SweepBattlefieldShot : PresentationShotBase
    {
        public SweepBattlefieldShot(Duel duel, PlayerNo playerNo, Dictionary<SlotEnum, int> slotResourcePair)
        {
            var pairs = new EnumDictionary<SlotEnum, int>();
            foreach (var pair in slotResourcePair)
            {
                pairs.Add(pair.Key, pair.Value);
            }

            messages.Add(duration, new SweepBattlefieldMessage { Player = playerNo, IsMyTurn = playerNo == duel.MyPlayerNo, SlotEnumResourcePair = pairs });
        }
    }

    /// <summary>
    /// One line of a trigger's battle log, chosen by index.
    /// </summary>
    public class ShowTriggerBattleLogByIndexShot : PresentationShotBase
    {
        public ShowTriggerBattleLogByIndexShot(string cardName, int index)
        {
            var text = BattleLogFactory.TriggerByIndex(cardName, index);
            if (!text.IsNullOrEmpty())
            {
                messages.Add(duration, new ShowBattleLog(text));
            }
        }
    }
}
