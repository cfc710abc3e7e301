/*
 * Slides the battlefield's slot layer and character layer together at the start of an all-out
 * attack. The constructor reads a start delay and a move duration by the attacker's side. Play
 * waits the delay, then starts both layer tweens toward one fixed local position. When its tween
 * completes, each layer jumps to the local origin rather than to where it began.
 */
using ZenviRen.Presentation;
using DG.Tweening;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 2024.09.10) 역할: 연출) 살라완전공격 시작 - 슬롯 레이어 이동
    /// </summary>
    class AllOutAttackStartBattlefieldSlotMoveSequence
    {
        AllOutAttackSequenceDataGetter sequenceDataGetter = new AllOutAttackSequenceDataGetter();

        Transform slotLayer;
        Transform characterLayer;

        float startDelay;
        float moveDownDuration;

        public AllOutAttackStartBattlefieldSlotMoveSequence(Transform slotLayer, Transform characterLayer, bool isAttackerMyLeader) 
        {
            this.slotLayer = slotLayer;
            this.characterLayer = characterLayer;
            
            this.startDelay = sequenceDataGetter.GetExtraKey( AllOutAttackExtraKeyType.LeaderMove, isAttackerMyLeader).GetFloat();
            this.moveDownDuration = sequenceDataGetter.GetExtraKey( AllOutAttackExtraKeyType.LeaderRising, isAttackerMyLeader).GetFloat();
        }

        public void Play()
        {
            Sequence seq = DOTween.Sequence();

            // 일단 시작 이후 딜래이
            seq.AppendIntervalFix(startDelay);

            // 슬롯 및 캐릭터 레이어 이동
            seq.AppendCallbackFix(() => DoMove());


        }

        void DoMove()
        {
            // Both layers share target and duration, so they arrive together; the reset follows at
            // once, with no hold at the target.
            slotLayer.DOLocalMove(SlotMoveTarget(), moveDownDuration, false).OnComplete(() => { slotLayer.localPosition = Vector3.zero; });
            characterLayer.DOLocalMove(SlotMoveTarget(), moveDownDuration, false).OnComplete(() => { characterLayer.localPosition = Vector3.zero; });
        }

        /// <summary>
        /// An absolute local position, while the defender sequence adds the same vector to its
        /// leader's start position as an offset.
        /// </summary>
        Vector3 SlotMoveTarget() { return new Vector3(-1.59f,-0.17f, 4.37f); }
    }
}
