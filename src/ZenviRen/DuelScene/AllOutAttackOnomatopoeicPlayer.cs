/*
 * Plays onomatopoeic effects for all-out attacks through messages. Static helpers fill in and
 * dispatch a message, and the handler looks up the effect data for its type. It then spawns either
 * a plain effect prefab or a playable-director timeline under the given parent. Both paths apply
 * the message's local position, scale and rotation, wait StartDelay, start the effect, and can
 * optionally pause and later resume it. Nothing plays when the onomatopoeic option is off, when
 * the parent is null, or when the data names any other prefab type.
 */
using ZenviRen.CommonTools;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    class AllOutAttackPlayOnomatopoeicMessage : MessageBase
    {
        public AllOutAttackOnomatopoeicType OnomatopoeicType;
        public Transform Parent;
        /// <summary>
        /// -1 keeps the prefab's own order; the effect path applies any value from 0 up, while the
        /// timeline path applies only values above 0.
        /// </summary>
        public int SortingOrder = -1;
        public float StartDelay;
        public float TimeScale = 1.0f;
        public Vector3 LocalPosition = Vector3.zero;
        public Vector2 Scale = Vector2.one;
        public Quaternion Rotation = Quaternion.identity;
        public bool UsePauseAndPlay;
        public float PrePauseDuration;
        public float PauseDuration;

        public AllOutAttackOnomatopoeicData GetData()
        {
            return AllOutAttackSequenceDataRepository.GetData(OnomatopoeicType);
        }
    }

    // 캐릭터 의성어(대사 포함)를 연출하는 플레이어
    class AllOutAttackOnomatopoeicPlayer : AllOutAttackSubModule
    {
        public AllOutAttackOnomatopoeicPlayer()
        {

        }

        public static void PlayOnomatopoeic(Transform target, AllOutAttackOnomatopoeicType type, int sortingOrder = 1000, float startDelay = 0, Vector3 position = default(Vector3))
        {
            var msg = new AllOutAttackPlayOnomatopoeicMessage();
            msg.Parent = target;
            msg.OnomatopoeicType = type;
            msg.SortingOrder = sortingOrder;
            msg.StartDelay = startDelay;
            msg.LocalPosition = position;
            msg.Dispatch();
        }

        /// <summary>
        /// The Vector3 scale is stored in a Vector2 field, so its z part is dropped.
        /// </summary>
        public static void PlayOnomatopoeic(Transform target, AllOutAttackOnomatopoeicType type, int sortingOrder, float startDelay, Vector3 position, Vector3 scale)
        {
            var msg = new AllOutAttackPlayOnomatopoeicMessage();
            msg.Parent = target;
            msg.OnomatopoeicType = type;
            msg.SortingOrder = sortingOrder;
            msg.StartDelay = startDelay;
            msg.LocalPosition = position;
            msg.Scale = scale;
            msg.Dispatch();
        }

        [Handler]
        private void OnMessage(AllOutAttackPlayOnomatopoeicMessage msg)
        {
            // The option is checked on each message, so toggling it affects the next effect
            // dispatched.
            if (optionModule.GetOption(BattlelineAttackType.UseOnomatopoeicEffect) == false)
            {
                return;
            }

            var data = msg.GetData();

            if (msg.Parent != null)
            {
                switch (data.EffectPrefabType)
                {
                    case AllOutAttackOnomatopoeicPrefabType.Timeline:
                        PlayTimelineType(msg);
                        break;
                    case AllOutAttackOnomatopoeicPrefabType.Effect:
                        PlayEffectType(msg);
                        break;
                }
            }
        }

        private void PlayEffectType(AllOutAttackPlayOnomatopoeicMessage msg)
        {
            var effect = new AllOutAttackEffectPrefabInstance(msg.GetData().PrefabPath, msg.Parent);

            if (effect == null)
            {
                return;
            }

            if (msg.SortingOrder >= 0)
            {
                effect.SortingOrder = msg.SortingOrder;
            }

            effect.Transform.localPosition = msg.LocalPosition;
            effect.Transform.localScale = msg.Scale;
            effect.Transform.localRotation = msg.Rotation;

            // Show runs after StartDelay; when UsePauseAndPlay is set, the pause and resume
            // callbacks are appended after it, each waiting its own delay.
            DG.Tweening.Sequence seq = IxmeZa.DOVirtualEx.DelayedCallFix(msg.StartDelay, delegate ()
            {
                effect.Show();
            }, false);

            if (msg.UsePauseAndPlay)
            {
                seq.AppendDelayedCallback(msg.PrePauseDuration, delegate ()
                {
                    effect.Pause(); // 다음 1프레임에 정지
                });

                seq.AppendDelayedCallback(msg.PauseDuration, delegate ()
                {
                    effect.Resume();
                });
            }

            seq.Play();
        }

        private void PlayTimelineType(AllOutAttackPlayOnomatopoeicMessage msg)
        {
            var effect = DirectorTool.PlayOnce(msg.GetData().PrefabPath, msg.Parent, null, null, true);
            if (effect == null)
            {
                return;
            }

            // Paused right after spawning so the timeline does not run during StartDelay; the
            // delayed Play starts it.
            effect.Pause(); // 다음 1프레임에 정지

            // 소팅오더가 0 이하이면 기본값, 0보다 크면 변경하려는 숫자임.
            if (msg.SortingOrder > 0)
            {
                // A Canvas with overrideSorting lets this timeline use its own sorting order
                // regardless of the canvas above it.
                Canvas effectCanvas = effect.GetOrAddComponent<Canvas>();

                if (effectCanvas != null)
                {
                    effectCanvas.overrideSorting = true;
                    effectCanvas.sortingOrder = msg.SortingOrder;
                }
            }


            effect.transform.localPosition = msg.LocalPosition;
            effect.transform.localScale = msg.Scale;
            effect.transform.localRotation = msg.Rotation;

            DG.Tweening.Sequence seq = IxmeZa.DOVirtualEx.DelayedCallFix(msg.StartDelay, delegate ()
            {
                effect.Play();
            }, false);

            if (msg.UsePauseAndPlay)
            {
                seq.AppendDelayedCallback(msg.PrePauseDuration, delegate ()
                {
                    effect.Pause(); // 다음 1프레임에 정지
                });

                seq.AppendDelayedCallback(msg.PauseDuration, delegate ()
                {
                    effect.Resume();
                });
            }
        }
    }
}
