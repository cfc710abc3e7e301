/*
 * Moves the defending leader by a fixed offset at the start of an all-out attack and then returns
 * it. The constructor reads the delay and duration by the defender's IsOpponent flag and saves its
 * local position. Play waits the delay, tweens to the saved position plus the offset, and restores
 * the saved position as soon as the tween completes.
 */
using DG.Tweening;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 2024.09.10) 역할: 연출) 살라완전공격 시작 - 피격자 리더 이동
    /// </summary>
    partial class AllOutAttackStartDefenderLeaderMoveSequence
    {
        AllOutAttackSequenceDataGetter sequenceDataGetter;

        float startDelay;
        float moveDownDuration;

        Vector3 initPosition;

        public AllOutAttackStartDefenderLeaderMoveSequence(Leader defenderLeader)
        {
            this.sequenceDataGetter = new AllOutAttackSequenceDataGetter();

            this.defenderLeader = defenderLeader;
            
            // Passed as is, so an opponent defender reads the same data as a local attacker, whose
            // flag is !IsOpponent.
            bool isOpponentLeader = defenderLeader.IsOpponent;
            
            this.startDelay = sequenceDataGetter.GetExtraKey( AllOutAttackExtraKeyType.LeaderMove, isOpponentLeader).GetFloat();
            this.moveDownDuration = sequenceDataGetter.GetExtraKey( AllOutAttackExtraKeyType.LeaderRising, isOpponentLeader).GetFloat();

            // Saved at construction, so a move between here and Play is undone by the rollback.
            SaveInitialState();
        }

        void SaveInitialState()
        {
            initPosition = defenderLeader.transform.localPosition;
        }

        void RollBackToInitialState()
        {
            defenderLeader.transform.localPosition = initPosition;
        }

        public void Play()
        {
            Sequence seq = DOTween.Sequence();

            // 일단 시작 이후 딜래이
            seq.AppendIntervalFix(startDelay);

            // 리더 이동
            seq.AppendCallbackFix(() => DoMove());

        }
        void DoMove()
        {
            // The target is relative: from (1, 0, 0) the leader goes to (-0.59, -0.17, 4.37), then
            // returns to (1, 0, 0).
            defenderLeader.transform.DOLocalMove(initPosition + LeaderMoveTarget(), moveDownDuration, false).OnComplete(() => RollBackToInitialState());
        }

        Vector3 LeaderMoveTarget() { return new Vector3(-1.59f,-0.17f, 4.37f); }
    }
}
