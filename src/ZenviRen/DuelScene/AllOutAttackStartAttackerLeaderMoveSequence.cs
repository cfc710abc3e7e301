/*
 * Plays the opening of an all-out attack for the attacking leader: a warning particle effect
 * appears, then the leader's figure rises and grows, then the effect is removed. The constructor
 * reads both durations by side, saves the figure's position, scale and sorting order, and spawns
 * the effect hidden, all before Play is called. Play chains the steps in a DOTween sequence. The
 * figure tweens run on their own, and the saved state is restored a while after scaling ends.
 */
using DG.Tweening;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 2024.09.10) 역할: 연출) 살라완전공격 시작 - 시전자 리더 이동
    /// </summary>
    partial class AllOutAttackStartAttackerLeaderMoveSequence
    {
        /// <summary>
        /// Gives durations by extra-key type and side; each instance makes its own.
        /// </summary>
        AllOutAttackSequenceDataGetter sequenceDataGetter;

        // 연출 관련 파라미터
        bool isMyLeaders;
        float effectDuration;
        float risingUpDuration;

        
        // 연출 컴포넌트
        AllOutAttackStartLeaderMoveEffect effect;

        // 초기 상태 위치값
        Vector3 initPosition;
        Vector3 initScale;
        int    initOrder;

        public AllOutAttackStartAttackerLeaderMoveSequence(Leader attackerLeader)
        {
            this.sequenceDataGetter = new AllOutAttackSequenceDataGetter();

            this.attackerLeader = attackerLeader;
            // True for the local player's leader; it selects both durations, the move and scale
            // targets and the effect's prefabs and offsets.
            this.isMyLeaders = (attackerLeader.IsOpponent ? false : true);
            
            // The slot-layer and defender sequences read this same LeaderMove key as their start
            // delay.
            effectDuration = sequenceDataGetter.GetExtraKey( AllOutAttackExtraKeyType.LeaderMove, isMyLeaders).GetFloat();
            risingUpDuration = sequenceDataGetter.GetExtraKey( AllOutAttackExtraKeyType.LeaderRising, isMyLeaders).GetFloat();

            // The state saved here becomes the rollback target, so the figure must be at rest when
            // this object is built.
            Initialize();
        }

        void Initialize()
        {
            this.SaveInitialState();
            this.effect = new AllOutAttackStartLeaderMoveEffect(attackerLeader.BillboardTransform, this.isMyLeaders);
        }

        void SaveInitialState()
        {
            initPosition = attackerLeader.FigureTransform.localPosition;
            initScale    = attackerLeader.FigureTransform.localScale;
            initOrder    = attackerLeader.SortingOrder;
        }

        void RollBackToInitialState()
        {
            attackerLeader.FigureTransform.transform.localPosition = initPosition;
            attackerLeader.FigureTransform.transform.localScale = initScale;
            attackerLeader.SortingOrder = initOrder;
        }

        public void Play()
        {
            Sequence seq = DOTween.Sequence();

            // 전조 이펙트
            seq.AppendCallbackFix(() => effect.Show());
            seq.AppendIntervalFix(effectDuration);
            
            // 리더 등장 
            seq.AppendCallbackFix(() => DoMove());
            // The sequence does not wait on the tweens; despawning after risingUpDuration lines up
            // with the tweens' end because they share that duration.
            seq.AppendIntervalFix(risingUpDuration);

            // 전조 이펙트 디스폰
            seq.AppendCallbackFix(() =>
            {
                effect.Despawn();
            });
        }


        void DoMove()
        {
            // 리더의 몸이 이펙트 밑으로 숨지 않도록 sortingOrder 를 올림. 
            attackerLeader.SortingOrder = 10;

            // 이동
            attackerLeader.FigureTransform.DOLocalMove(LeaderMoveTarget(), risingUpDuration, false).SetEase(Ease.OutCubic);
            // Only the scale tween schedules the rollback, risingUpDuration + 1 s after it ends:
            // with 0.5 s, the figure snaps back 1.5 s after reaching its target, 2 s after DoMove.
            attackerLeader.FigureTransform.DOScale(LeaderScaleTarget(), risingUpDuration).SetEase(Ease.OutCubic).OnComplete(()=>
            {
                // sequence 가 끝나고 나서, 리더 다음 연출을 대비해 돌아와놔야한다. Sequence 가 끝났다는 정보를 주는 방식으로 하면 sequence 가 복잡해진다.
                DOVirtualEx.DelayedCallFix((risingUpDuration + 1f), () => { RollBackToInitialState(); }, false);
            });
        }
        /// <summary>
        /// Local-position targets differ by side, and LeaderScaleTarget scales all three axes
        /// alike, 1.56 for the own leader and 5 for the opponent.
        /// </summary>
        Vector3 LeaderMoveTarget()
        {
            Vector3 vector = isMyLeaders ?
                            new Vector3(1.86f, 4.3f, 0f) :
                            new Vector3(-2.6f, -7.52f, 0);

            return vector;
        }
        Vector3 LeaderScaleTarget() { return (Vector3.one) * (isMyLeaders ? 1.56f : 5); }
    }
}
