/*
 * Executions that hold data for the client's presentation; none overrides Execute, so running any
 * of them through the base class leaves the duel unchanged. Most are a constructor copying
 * arguments into readonly fields, and several carry no data, acting only by their type.
 * PlayCutscene and PlayCutsceneNow turn a null parameter array into an empty one.
 * RecoverSnapshot.Create gathers both players, the battlefield and the duel values from a live
 * Duel. StartSlotMachineTimer holds a callback that JSON serialization skips.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Snapshot;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    // Executions that only carry something for the client to show; none changes the duel.

    public class ShowOpponentLeader : ExecutionBase
    {
    }

    /// <summary>
    /// Like the other empty classes here, the type itself is the message; there are no fields to
    /// fill.
    /// </summary>
    public class ShowOpponentInitialDraw : ExecutionBase
    {
    }

    public class ShowWaitOpponent : ExecutionBase
    {
    }

    public class DisableWaitOpponent : ExecutionBase
    {
    }

    public class ShowMissionStartPopup : ExecutionBase
    {
    }

    public class BlockAnotherActionScript : ExecutionBase
    {
    }

    /// <summary>
    /// Holds a player and a value for display only; with no Execute override the duel's state does
    /// not change when it runs.
    /// </summary>
    public class SetStackCosmicExplosionValue : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int Value;

        public SetStackCosmicExplosionValue(PlayerNo playerNo, int value)
        {
            PlayerNo = playerNo;
            Value = value;
        }
    }

    public class SetCustomPresentation : ExecutionBase
    {
        public readonly PresentationType PresentationType;

        public SetCustomPresentation(PresentationType presentationType)
        {
            PresentationType = presentationType;
        }
    }

    public class ShowEffectScript : ExecutionBase
    {
        public readonly string EffectName;

        public ShowEffectScript(string effectName)
        {
            EffectName = effectName;
        }
    }

    public class HideEffectScript : ExecutionBase
    {
        public readonly string EffectName;

        public HideEffectScript(string effectName)
        {
            EffectName = effectName;
        }
    }

    /// <summary>
    /// Unlike ShowEffectScript, ties the effect name to one slot through SlotEnum.
    /// </summary>
    public class SetBillboardEffectScript : ExecutionBase
    {
        public readonly string EffectName;
        public readonly SlotEnum SlotEnum;

        public SetBillboardEffectScript(string effectName, SlotEnum slotEnum)
        {
            EffectName = effectName;
            SlotEnum = slotEnum;
        }
    }

    public class ShowRibbonMessageScript : ExecutionBase
    {
        public readonly string Text;

        public ShowRibbonMessageScript(string text)
        {
            Text = text;
        }
    }

    public class ChangeBackGoundImg : ExecutionBase
    {
        public readonly string BgName;

        public ChangeBackGoundImg(string bgName)
        {
            BgName = bgName;
        }
    }

    public class BriefingMissionInfo : ExecutionBase
    {
        /// <summary>
        /// Members are lower-case and match the constructor's parameter names. For a class with no
        /// parameterless constructor, Newtonsoft.Json matches constructor parameters to members by
        /// name, so renaming one side alone would leave that value at its default on
        /// deserialization.
        /// </summary>
        public readonly string briefingText;
        public readonly string briefingTextKey;
        public readonly bool isStart;

        public BriefingMissionInfo(string briefingText, string briefingTextKey, bool isStart)
        {
            this.briefingText = briefingText;
            this.briefingTextKey = briefingTextKey;
            this.isStart = isStart;
        }
    }

    public class SetObjectiveController : ExecutionBase
    {
        public readonly ObjectiveControllerType type;
        public readonly string textKey;
        public readonly string text;
        public readonly bool isShow;

        public SetObjectiveController(ObjectiveControllerType type, string textKey, string text, bool isShow)
        {
            this.type = type;
            this.textKey = textKey;
            this.text = text;
            this.isShow = isShow;
        }
    }

    public class PlayCutscene : ExecutionBase
    {
        public readonly CutsceneType Type;
        public readonly string DialogueKey;
        public readonly string JsonString;
        public readonly string[] Parameters;

        public PlayCutscene(CutsceneType type, string dialogueKey, string jsonString, string[] parameters)
        {
            Type = type;
            DialogueKey = dialogueKey;
            JsonString = jsonString;
            // A null parameters argument becomes an empty array, so readers of Parameters need no
            // null check; the other arguments are stored as given, null included.
            Parameters = parameters ?? new string[0];
        }
    }

    public class PlayCutsceneNow : ExecutionBase
    {
        public readonly CutsceneType Type;
        public readonly string JsonString;
        public readonly string[] Parameters;

        public PlayCutsceneNow(CutsceneType type, string jsonString, string[] parameters)
        {
            Type = type;
            JsonString = jsonString;
            // Same null handling as PlayCutscene; this class has no DialogueKey.
            Parameters = parameters ?? new string[0];
        }
    }

    public class DebugOutScript : ExecutionBase
    {
        public readonly string DebugString;

        public DebugOutScript(string debugString)
        {
            DebugString = debugString;
        }
    }

    public class DebugInfoExecution : ExecutionBase
    {
        public readonly string Info;

        public DebugInfoExecution(string info)
        {
            Info = info;
        }
    }

    public class ReportFunnel : ExecutionBase
    {
        public readonly string FunnelInfo;

        public ReportFunnel(string funnelInfo)
        {
            FunnelInfo = funnelInfo;
        }
    }

    public class AddPresentationDurationScript : ExecutionBase
    {
        public readonly float duration;

        public AddPresentationDurationScript(float duration)
        {
            this.duration = duration;
        }
    }

    public class StartTurnTimer : ExecutionBase
    {
        public readonly float TurnTime;

        public StartTurnTimer(float turnTime)
        {
            TurnTime = turnTime;
        }
    }

    /// <summary>
    /// Unlike StartTurnTimer, carries the player it is for along with a remaining time.
    /// </summary>
    public class RestartTurnTimer : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly float TimeLeft;

        public RestartTurnTimer(PlayerNo playerNo, float timeLeft)
        {
            PlayerNo = playerNo;
            TimeLeft = timeLeft;
        }
    }

    /// <summary>
    /// Starts the client's slot machine countdown; StopAction runs when it ends. Only built on the
    /// client, never sent.
    /// </summary>
    public class StartSlotMachineTimer : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly float Time;
        public readonly bool ShowTimer;

        /// <summary>
        /// JsonIgnore keeps the delegate out of JSON, so any copy produced by Newtonsoft.Json has a
        /// null StopAction. The callback exists only on the instance built with it.
        /// </summary>
        [JsonIgnore]
        public readonly System.Action StopAction;

        public StartSlotMachineTimer(PlayerNo playerNo, float time, bool showTimer, System.Action stopAction)
        {
            PlayerNo = playerNo;
            Time = time;
            ShowTimer = showTimer;
            StopAction = stopAction;
        }
    }

    public class OpenInfinityRewardPopup : ExecutionBase
    {
        public readonly int StageId;

        public OpenInfinityRewardPopup(int stageId)
        {
            StageId = stageId;
        }
    }

    public class PlayLeaderHitScript : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;

        public PlayLeaderHitScript(PlayerNo playerNo)
        {
            PlayerNo = playerNo;
        }
    }

    public class LeaderDamagedPresentation : ExecutionBase
    {
        public readonly PlayerNo TargetPlayerNo;
        public readonly string PresentationName;

        public LeaderDamagedPresentation(PlayerNo targetPlayerNo, string presentationName)
        {
            TargetPlayerNo = targetPlayerNo;
            PresentationName = presentationName;
        }
    }

    public class RecordBattleLineAttackDuelLog : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        /// <summary>
        /// The list is stored by reference, so changing the caller's list after construction
        /// changes what this execution holds.
        /// </summary>
        public readonly List<string> CardNameList;
        public readonly int Damage;

        public RecordBattleLineAttackDuelLog(PlayerNo playerNo, List<string> cardNameList, int damage)
        {
            PlayerNo = playerNo;
            CardNameList = cardNameList;
            Damage = damage;
        }
    }

    public class RecordDiscardDuelLog : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly List<string> CardNameList;
        public readonly bool IsVisualized;

        public RecordDiscardDuelLog(PlayerNo playerNo, List<string> cardNameList, bool isVisualized)
        {
            PlayerNo = playerNo;
            CardNameList = cardNameList;
            IsVisualized = isVisualized;
        }
    }

    public class SendDirectLeaderAttackTargetSlotEnums : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        /// <summary>
        /// Same reference rule as the card lists above: SlotEnums is the caller's own list object.
        /// </summary>
        public readonly List<SlotEnum> SlotEnums;

        public SendDirectLeaderAttackTargetSlotEnums(PlayerNo playerNo, List<SlotEnum> slotEnums)
        {
            PlayerNo = playerNo;
            SlotEnums = slotEnums;
        }
    }

    public class CustomizeBattleLineAttack : ExecutionBase
    {
        /// <summary>
        /// The five flags are copied as given; the class does not check combinations, such as
        /// Active false with the other flags set.
        /// </summary>
        public readonly bool UseLeaderPopup;
        public readonly bool UseGroupPanel;
        public readonly bool UseSideCutIn;
        public readonly bool UseLastCutIn;
        public readonly bool Active;

        public CustomizeBattleLineAttack(bool useLeaderPopup, bool useGroupPanel, bool useSideCutIn, bool useLastCutIn, bool active)
        {
            UseLeaderPopup = useLeaderPopup;
            UseGroupPanel = useGroupPanel;
            UseSideCutIn = useSideCutIn;
            UseLastCutIn = useLastCutIn;
            Active = active;
        }
    }

    /// <summary>
    /// Redraws a duel taken up again from its state.
    /// </summary>
    public class RecoverSnapshot : ExecutionBase
    {
        /// <summary>
        /// Create fills this from duel.UserPlayer, so "My" means the user's side;
        /// OpponentPlayerSnapshotResult comes from duel.OpponentPlayer.
        /// </summary>
        public readonly PlayerSnapshotResult MyPlayerSnapshotResult;
        public readonly PlayerSnapshotResult OpponentPlayerSnapshotResult;
        public readonly BattlefieldSnapshotResult BattlefieldSnapshotResult;
        public readonly DuelValueSnapshotResult DuelValueSnapshotResult;

        public RecoverSnapshot(PlayerSnapshotResult myPlayerSnapshotResult, PlayerSnapshotResult opponentPlayerSnapshotResult,
            BattlefieldSnapshotResult battlefieldSnapshotResult, DuelValueSnapshotResult duelValueSnapshotResult)
        {
            MyPlayerSnapshotResult = myPlayerSnapshotResult;
            OpponentPlayerSnapshotResult = opponentPlayerSnapshotResult;
            BattlefieldSnapshotResult = battlefieldSnapshotResult;
            DuelValueSnapshotResult = duelValueSnapshotResult;
        }

        /// <summary>
        /// Builds all four results from the current duel in one call, so they describe the same
        /// moment as long as the duel does not change between them. Callers using the constructor
        /// directly must keep its argument order, user before opponent.
        /// </summary>
        public static RecoverSnapshot Create(Duel duel)
        {
            return new RecoverSnapshot(PlayerSnapshotResult.Create(duel.UserPlayer), PlayerSnapshotResult.Create(duel.OpponentPlayer),
                BattlefieldSnapshotResult.Create(duel), DuelValueSnapshotResult.Create(duel));
        }
    }
}
