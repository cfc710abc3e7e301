/*
 * Spawns a pooled "N HIT" counter at a world position, shakes it, and despawns it after a given
 * duration. The player keeps only its latest counter, and Play completes the old one before
 * starting a new one. The counter gets its prefab path and X/Y offset from the sequence data
 * getter by attacker side. It writes text and colour into the first child Text and schedules
 * DestroySelf as a delayed call, whose Sequence is the handle for early completion.
 */
using static ZenviRen.Data.DB;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 일회성 연출 카운터 플레이어
    /// </summary>
    public class AllOutAttackAttackCounterPlayer
    {
        /// <summary>
        /// Replaced on each Play but never set back to null; completing it again does nothing
        /// because its sequence is already null after DestroySelf.
        /// </summary>
        private AllOutAttackAttackCounter currentAttackCounter;

        public AllOutAttackAttackCounterPlayer()
        { }

        public void Play(Transform parent, Vector3 positionInWorldSpace, bool isAttackerMyLeader, Color textColor, int attackCount, float duration)
        {
            // Completing the old counter first keeps it from staying on screen next to the new
            // one.
            KillCurrentAttackCounter();

            currentAttackCounter = new AllOutAttackAttackCounter(parent, positionInWorldSpace, textColor, attackCount, duration);
            currentAttackCounter.PlayAndDestroySelf(isAttackerMyLeader);
        }

        public void KillCurrentAttackCounter()
        {
            if (currentAttackCounter != null)
            {
                currentAttackCounter.CompleteImmediately();
            }
        }
    }

    public partial class AllOutAttackAttackCounter
    {
        private Transform parent;
        private Vector3 positionInWorldSpace;
        private Color textColor;
        private int attackCount;
        private float duration;

        private Text textComponent;
        Sequence sequence;

        private AllOutAttackSequenceDataGetter sequenceDataGetter = new AllOutAttackSequenceDataGetter();

        public AllOutAttackAttackCounter(Transform parent, Vector3 positionInWorldSpace, Color textColor, int attackCount, float duration)
        {
            this.parent = parent;
            this.positionInWorldSpace = positionInWorldSpace;
            this.textColor = textColor;
            this.attackCount = attackCount;
            this.duration = duration;
        }

        public void PlayAndDestroySelf(bool isAttackerMyLeader)
        {
            // An empty path means no prefab is set for this side, so nothing spawns, sequence
            // stays null, and CompleteImmediately is then a no-op.
            var prefabPath = sequenceDataGetter.GetPrefabPath(AllOutAttackSequencePrefabType.AttackCount, isAttackerMyLeader);

            if (prefabPath.IsNullOrEmpty() == false)
            {
                attackCounterGameObject = ZenviRen.Presentation.EffectPrefabPool.Spawn(prefabPath, parent);

                if(attackCounterGameObject != null)
                {
                    attackCounterGameObject.transform.position = positionInWorldSpace;
                    // The world position is set first and the data-driven offset is then added in
                    // the parent's local space; e.g. offset (30, -20) moves it 30 along x and -20
                    // along y from that point.
                    attackCounterGameObject.transform.localPosition += Offset(isAttackerMyLeader);
                    SetAttackCounterText();

                    // The shake lasts 0.5 s with strength 100 and vibrato 100, no matter what
                    // duration is.
                    attackCounterGameObject.transform.DOShakePosition(0.5f, 100f, 100);

                    sequence = DOVirtualEx.DelayedCallFix(duration, () =>
                    {
                        DestroySelf();
                    });
                }
            }
        }

        public void CompleteImmediately()
        {
            if(sequence != null && sequence.IsComplete() == false)
            {
                // Killing with complete set to true finishes the delayed call, so DestroySelf
                // still despawns the object instead of leaving it in the scene.
                sequence.Kill(true);
            }
        }

        private Vector3 Offset(bool isAttackerMyLeader)
        {
            return new Vector2(sequenceDataGetter.GetExtraKey(AllOutAttackExtraKeyType.AttackCounterOffsetX, isAttackerMyLeader).GetFloat(), sequenceDataGetter.GetExtraKey(AllOutAttackExtraKeyType.AttackCounterOffsetY, isAttackerMyLeader).GetFloat());
        }

        private void SetAttackCounterText()
        {
            textComponent = attackCounterGameObject.GetComponentInChildren<Text>();

            if (textComponent != null)
            {
                textComponent.text = AttackCountText();
                textComponent.color = textColor;
            }
        }

        private void DestroySelf()
        {
            if(attackCounterGameObject != null)
            {
                ZenviRen.Presentation.EffectPrefabPool.Despawn(attackCounterGameObject, true);
                attackCounterGameObject = null;
                textComponent = null;
            }

            // A null sequence marks the counter as finished, so later CompleteImmediately calls do
            // nothing.
            sequence = null;
        }

        private string AttackCountText()
        {
            // E.g. attackCount 7 gives "7 HIT".
            return $"{attackCount} HIT";
        }
    }
}
