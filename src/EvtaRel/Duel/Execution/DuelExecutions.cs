/*
 * Defines executions that change duel-wide state: the phase and turn, the campaign step, duel
 * flags, the end of the duel and its timer, condition ids, cards excluded from drawing, AI player
 * settings and the waves of a wave duel. Each stores its inputs in readonly fields, and its
 * Execute, where it has one, writes them into the Duel or into one of its AI players. The turn and
 * wave counters depend on each other: SetTurn advances WaveTurn while a wave is set, SetWave
 * resets it when the wave number changes, and SkipWave always resets it. Some classes carry data
 * only and add no Execute here.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Duel.AI;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    public class SetPhase : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly Phase Phase;
        public readonly float Delay;

        public SetPhase(PlayerNo playerNo, Phase phase, float delay = 0f)
        {
            PlayerNo = playerNo;
            Phase = phase;
            Delay = delay;
        }

        public override void Execute(Duel duel)
        {
            duel.Phase = Phase;
            if (Phase == Phase.MainPhase)
            {
                // Only entering the main phase sets a deadline: the turn time in seconds from now,
                // in UTC. With a turn time of 90, the main phase ends 90 seconds after this runs.
                // Other phases leave the previous end time in place.
                duel.MainPhaseEndTime = DateTime.UtcNow + TimeSpan.FromSeconds(duel.GetTurnTime());
            }
        }
    }

    public class SetTurn : ExecutionBase
    {
        public readonly int Turn;

        public SetTurn(int turn)
        {
            Turn = turn;
        }

        public override void Execute(Duel duel)
        {
            duel.Turn = Turn;
            // While a wave is set, every SetTurn adds one to WaveTurn, whatever turn number it is
            // given; with no wave, WaveTurn is left alone.
            if (duel.Wave != null)
            {
                duel.WaveTurn++;
            }
        }
    }

    public class SetTurnSide : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;

        public SetTurnSide(PlayerNo playerNo)
        {
            PlayerNo = playerNo;
        }

        public override void Execute(Duel duel)
        {
            duel.TurnSide = PlayerNo;
        }
    }

    /// <summary>
    /// Moves a campaign duel to a step of its scenario.
    /// </summary>
    public class SetStepAndPhase : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int Step;

        public SetStepAndPhase(PlayerNo playerNo, int step)
        {
            PlayerNo = playerNo;
            Step = step;
        }

        public override void Execute(Duel duel)
        {
            duel.CampaignStep = Step;
            // The start turn is read from duel.Turn as it stands when this runs, so a SetTurn run
            // afterwards does not move it.
            duel.CampaignStartTurn = duel.Turn;
        }
    }

    public class CoinToss : ExecutionBase
    {
        public readonly PlayerNo FirstPlayerNo;

        public CoinToss(PlayerNo firstPlayerNo)
        {
            FirstPlayerNo = firstPlayerNo;
        }
    }

    public class SetDuelFlag : ExecutionBase
    {
        public readonly DuelFlag Flag;
        public readonly bool Value;

        public SetDuelFlag(DuelFlag flag, bool value)
        {
            Flag = flag;
            Value = value;
        }

        public override void Execute(Duel duel)
        {
            if (Value)
            {
                // The Contains check keeps the flag from being added twice.
                if (!duel.Flags.Contains(Flag)) duel.Flags.Add(Flag);
            }
            else
            {
                duel.Flags.Remove(Flag);
            }
        }
    }

    /// <summary>
    /// A duel flag change shown after the presentation queued before it.
    /// </summary>
    public class SetDuelFlagQueue : SetDuelFlag
    {
        public SetDuelFlagQueue(DuelFlag flag, bool value) : base(flag, value)
        {
        }
    }

    public class EndDuel : ExecutionBase
    {
        public readonly PlayerNo Winner;
        public readonly bool IsConcede;

        public EndDuel(PlayerNo winner, bool isConcede)
        {
            Winner = winner;
            IsConcede = isConcede;
        }

        public override void Execute(Duel duel)
        {
            duel.IsDuelEnd = true;
            duel.Winner = Winner;
            duel.IsConcede = IsConcede;
            // default(DateTime) means the timer was never started, and in that case DuelTime is
            // left as it was.
            if (duel.DuelTimerStartTime != default(DateTime))
            {
                duel.DuelTime = DateTime.UtcNow - duel.DuelTimerStartTime;
            }
        }
    }

    public class SetDuelTimerStartTime : ExecutionBase
    {
        public readonly DateTime StartTime;

        public SetDuelTimerStartTime(DateTime startTime)
        {
            StartTime = startTime;
        }

        public override void Execute(Duel duel)
        {
            duel.DuelTimerStartTime = StartTime;
        }
    }

    public class SetAIPanelty : ExecutionBase
    {
        public readonly int Panelty;

        public SetAIPanelty(int panelty)
        {
            Panelty = panelty;
        }

        public override void Execute(Duel duel)
        {
            duel.AIPanelty = Panelty;
        }
    }

    /// <summary>
    /// Takes a condition id, so that later ones do not reuse it.
    /// </summary>
    public class RegisterConditionId : ExecutionBase
    {
        public readonly int ConditionId;

        public RegisterConditionId(int conditionId)
        {
            ConditionId = conditionId;
        }

        public override void Execute(Duel duel)
        {
            // Max keeps the counter from going backwards: with duel.ConditionId at 10, registering
            // 7 leaves 10 and registering 12 makes it 12.
            duel.ConditionId = Math.Max(duel.ConditionId, ConditionId);
        }
    }

    public class SetNotToDrawCardsScript : ExecutionBase
    {
        public readonly List<string> CardList;

        public SetNotToDrawCardsScript(List<string> cardList)
        {
            CardList = cardList;
        }

        public override void Execute(Duel duel)
        {
            // The list is copied and null becomes an empty list, so duel.NotToDrawCardsList never
            // shares this execution's list and is never null.
            duel.NotToDrawCardsList = CardList == null ? new List<string>() : new List<string>(CardList);
        }
    }

    public class SetWaveDeck : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly List<WaveDeckData> WaveDeck;

        public SetWaveDeck(PlayerNo playerNo, List<WaveDeckData> waveDeck)
        {
            PlayerNo = playerNo;
            WaveDeck = waveDeck;
        }

        public override void Execute(Duel duel)
        {
            var aiPlayer = duel.GetAIPlayer(PlayerNo);
            // The deck is cloned so that AI play does not change this execution's list, and the
            // index is reset to 0 so the AI starts from the first entry. A null deck stays null.
            aiPlayer.WaveDeck = WaveDeck == null ? null : CopyCollection.Clone(WaveDeck) as List<WaveDeckData>;
            aiPlayer.WaveDeckIndex = 0;
        }
    }

    public class SetAIMode : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly AIMode AIMode;

        public SetAIMode(PlayerNo playerNo, AIMode aiMode)
        {
            PlayerNo = playerNo;
            AIMode = aiMode;
        }

        public override void Execute(Duel duel)
        {
            duel.GetAIPlayer(PlayerNo).AIMode = AIMode;
        }
    }

    public class SetAIRecruitCount : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly int Count;

        public SetAIRecruitCount(PlayerNo playerNo, int count)
        {
            PlayerNo = playerNo;
            Count = count;
        }

        public override void Execute(Duel duel)
        {
            duel.GetAIPlayer(PlayerNo).RecruitCount = Count;
        }
    }

    public class SetAIRecruitOption : ExecutionBase
    {
        public readonly PlayerNo PlayerNo;
        public readonly string CardName;
        public readonly RecruitOption Option;

        public SetAIRecruitOption(PlayerNo playerNo, string cardName, RecruitOption option)
        {
            PlayerNo = playerNo;
            CardName = cardName;
            Option = option;
        }

        public override void Execute(Duel duel)
        {
            duel.GetAIPlayer(PlayerNo).SetRecruitOption(CardName, Option);
        }
    }

    public class SetWave : ExecutionBase
    {
        public readonly WaveNo No;
        public readonly bool IsNoticeRecruitTurn;

        public SetWave(WaveNo no, bool isNoticeRecruitTurn)
        {
            No = no;
            IsNoticeRecruitTurn = isNoticeRecruitTurn;
        }

        public override void Execute(Duel duel)
        {
            // WaveTurn restarts only when the wave number changes. Setting the same number again
            // keeps the turn count but still replaces the Wave with the new IsNoticeRecruitTurn.
            if (duel.Wave == null || duel.Wave.No != No)
            {
                duel.WaveTurn = 0;
            }
            duel.Wave = new Wave(No, IsNoticeRecruitTurn);
        }
    }

    public class StartWave : ExecutionBase
    {
        public readonly string MissionText;
        public readonly string StageNumberText;
        public readonly Wave.Number WaveNumber;

        public StartWave(string missionText, string stageNumberText, Wave.Number waveNumber)
        {
            MissionText = missionText;
            StageNumberText = stageNumberText;
            WaveNumber = waveNumber;
        }
    }

    public class EndWave : ExecutionBase
    {
        public readonly Wave.Number WaveNumber;
        public readonly bool IsWinner;

        public EndWave(Wave.Number waveNumber, bool isWinner)
        {
            WaveNumber = waveNumber;
            IsWinner = isWinner;
        }
    }

    public class UpdateWaveProgress : ExecutionBase
    {
        public readonly int ClearProgress;
        public readonly int FailedProgress;
        public readonly int TurnProgress;

        public UpdateWaveProgress(int clearProgress, int failedProgress, int turnProgress)
        {
            ClearProgress = clearProgress;
            FailedProgress = failedProgress;
            TurnProgress = turnProgress;
        }
    }
}

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// Takes the oldest used event card off the queue once its effects fire.
    /// </summary>
    public class DequeueUsedEventCardInfo : ExecutionBase
    {
        public override void Execute(Duel duel)
        {
            // Guards against dequeuing when no used event card is waiting.
            if (duel.UsedEventCardInfos.Count > 0)
            {
                duel.UsedEventCardInfos.Dequeue();
            }
        }
    }
}

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// Debug: ends the current wave at once; the AI's waiting wave enemies are dropped and the
    /// next wave begins.
    /// </summary>
    public class SkipWave : ExecutionBase
    {
        public override void Execute(Duel duel)
        {
            // Outside a wave duel there is nothing to skip.
            if (duel.Wave == null)
            {
                return;
            }
            foreach (var aiPlayer in duel.AIPlayers)
            {
                // Setting the index to the deck's count marks every entry as used, so none of the
                // remaining wave enemies enter.
                if (aiPlayer.WaveDeck != null) aiPlayer.WaveDeckIndex = aiPlayer.WaveDeck.Count;
            }
            // The next wave number is the current one plus one, and the new wave is created
            // without the recruit turn notice; its turn count restarts at 0.
            duel.Wave = new Wave(duel.Wave.No + 1, false);
            duel.WaveTurn = 0;
        }
    }
}
