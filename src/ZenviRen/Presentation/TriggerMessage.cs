/*
 * Static helpers that turn trigger presentation requests into timeline entries. Most of them build
 * one message from their arguments and add it to the given TimelineList at startTime, instead of
 * playing anything directly. List overloads add one message per slot or leader, all at the same
 * startTime, so an empty list adds nothing. Several overloads hand off to another overload. Calls
 * with different start times on one timeline build up a sequence. The class has no fields, so the
 * timeline passed in is the only thing shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Presentation
{
    public static class TriggerMessage
    {
        /// <summary>
        /// Adds a TriggerGroggyEffect at startTime that holds the trigger and the source slot, with
        /// no targets.
        /// </summary>
        public static void PlayGroggy(TimelineList<PresentationMessageBase> timeline, float startTime, TriggerPresentationData trigger, Slot from)
        {
            timeline.Add(startTime, new TriggerGroggyEffect
            {
                Trigger = trigger,
                From = from
            });
        }

        /// <summary>
        /// The blink type picks which list on a single TriggerStartEffect receives targets, and the
        /// other two lists are left unset. Hit is the default, so PlayBlink(tl, 0.5f, trig, from)
        /// adds one effect at 0.5 with HitBlinkList null, because targets also defaults to null.
        /// </summary>
        public static void PlayBlink(TimelineList<PresentationMessageBase> timeline, float startTime, TriggerPresentationData trigger, Slot from,
            List<Slot> targets = null, TargetBlinkType type = TargetBlinkType.Hit)
        {
            switch (type)
            {
                case TargetBlinkType.Effect:
                    timeline.Add(startTime, new TriggerStartEffect
                    {
                        From = from,
                        Trigger = trigger,
                        EffectBlinkList = targets,
                    });
                    break;
                case TargetBlinkType.White:
                    timeline.Add(startTime, new TriggerStartEffect
                    {
                        From = from,
                        Trigger = trigger,
                        WhiteBlinkList = targets,
                    });
                    break;
                case TargetBlinkType.Hit:
                    timeline.Add(startTime, new TriggerStartEffect
                    {
                        From = from,
                        Trigger = trigger,
                        HitBlinkList = targets,
                    });
                    break;
                // 아무것도 없으면
                case TargetBlinkType.None:
                    // None adds no message, and a value matching no case falls through the switch
                    // without adding one either.
                    break;
            }
        }

        /// <summary>
        /// Wraps the single leader in a one-item list and delegates to the list overload, so both
        /// produce the same message.
        /// </summary>
        public static void PlayBlinkLeader(TimelineList<PresentationMessageBase> timeline, float startTime, TriggerPresentationData trigger,
            Leader target, TargetBlinkType type = TargetBlinkType.Hit)
        {
            PlayBlinkLeader(timeline, startTime, trigger, new List<Leader> {target}, type);
        }

        /// <summary>
        /// Leader version of PlayBlink, where the type again picks EffectBlinkList, WhiteBlinkList
        /// or HitBlinkList. The single TriggerStartLeaderEffect gets only the trigger and no source
        /// slot.
        /// </summary>
        public static void PlayBlinkLeader(TimelineList<PresentationMessageBase> timeline, float startTime, TriggerPresentationData trigger,
            List<Leader> targets, TargetBlinkType type = TargetBlinkType.Hit)
        {
            switch (type)
            {
                case TargetBlinkType.Effect:
                    timeline.Add(startTime, new TriggerStartLeaderEffect
                    {
                        Trigger = trigger,
                        EffectBlinkList = targets,
                    });
                    break;
                case TargetBlinkType.White:
                    timeline.Add(startTime, new TriggerStartLeaderEffect
                    {
                        Trigger = trigger,
                        WhiteBlinkList = targets,
                    });
                    break;
                case TargetBlinkType.Hit:
                    timeline.Add(startTime, new TriggerStartLeaderEffect
                    {
                        Trigger = trigger,
                        HitBlinkList = targets,
                    });
                    break;
                // 아무것도 없으면
                case TargetBlinkType.None:
                    break;
            }
        }

        /// <summary>
        /// Adds a PlayPrefabCombatMessage for a combat target and leaves Pivot unset. PlayPrefabAt
        /// below is the same call plus a pivot prefab.
        /// </summary>
        public static void PlayPrefab(
            TimelineList<PresentationMessageBase> timeline,
            float startTime,
            CombatTargetData target,
            TriggerPrefab prefab, 
            Action<GameObject> initAction = null
        )
        {
            timeline.Add(startTime, new PlayPrefabCombatMessage
            {
                Target = target,
                Prefab = prefab,
                InitAction = initAction,
            });
        }

        public static void PlayPrefabAt(
            TimelineList<PresentationMessageBase> timeline,
            float startTime,
            CombatTargetData target,
            TriggerPrefab prefab, 
            TriggerPrefab pivot,
            Action<GameObject> initAction = null
        )
        {
            timeline.Add(startTime, new PlayPrefabCombatMessage
            {
                Target = target,
                Prefab = prefab,
                Pivot = pivot,
                InitAction = initAction,
            });
        }

        /// <summary>
        /// Slot form that builds a PlayPrefabTriggerMessage with a null pivot, the third
        /// constructor argument that PlayPrefabAt fills in.
        /// </summary>
        public static void PlayPrefab(
            TimelineList<PresentationMessageBase> timeline,
            float startTime,
            Slot target,
            TriggerPrefab prefab, 
            Action<GameObject> initAction = null
        )
        {
            timeline.Add(startTime, new PlayPrefabTriggerMessage(target, prefab, null, initAction));
        }

        public static void PlayPrefabAt(
            TimelineList<PresentationMessageBase> timeline,
            float startTime,
            Slot target,
            TriggerPrefab prefab, 
            TriggerPrefab pivot,
            Action<GameObject> initAction = null
        )
        {
            timeline.Add(startTime, new PlayPrefabTriggerMessage(target, prefab, pivot, initAction));
        }
        
        /// <summary>
        /// Adds one prefab message per slot at the same startTime by calling the single-slot
        /// overload.
        /// </summary>
        public static void PlayPrefab(
            TimelineList<PresentationMessageBase> timeline,
            float startTime,
            List<Slot> targets,
            TriggerPrefab prefab, 
            Action<Slot, GameObject> initAction = null
        )
        {
            // Stays null when initAction is null, so each slot's message then gets no init
            // callback.
            Action<GameObject> wrapperAction = null;
            foreach (var slot in targets)
            {
                if (initAction != null)
                {
                    // Each pass builds a new lambda, and since C# 5 the foreach variable is fresh
                    // on every iteration. Each wrapper therefore passes its own slot to
                    // initAction. The previous wrapper was already handed to PlayPrefab, so
                    // reassigning the variable leaves it unchanged.
                    wrapperAction = (obj) => initAction(slot, obj);
                }

                PlayPrefab(timeline, startTime, slot, prefab, wrapperAction);
            }
        }
        
        /// <summary>
        /// Same per-slot loop as the list PlayPrefab, except that every slot's message shares the
        /// one pivot prefab.
        /// </summary>
        public static void PlayPrefabAt(
            TimelineList<PresentationMessageBase> timeline,
            float startTime,
            List<Slot> targets,
            TriggerPrefab prefab,
            TriggerPrefab pivot,
            Action<Slot, GameObject> initAction = null
        )
        {
            Action<GameObject> wrapperAction = null;
            foreach (var slot in targets)
            {
                if (initAction != null)
                {
                    wrapperAction = (obj) => initAction(slot, obj);
                }

                PlayPrefabAt(timeline, startTime, slot, prefab, pivot, wrapperAction);
            }
        }

        /// <summary>
        /// Adds one ShakeCharacterTriggerMessage per slot, all starting together. vibrato is cast
        /// to int, which truncates, so 60.9 becomes 60.
        /// </summary>
        public static void PlayShake(TimelineList<PresentationMessageBase> timeline, float startTime, List<Slot> targets, float shakeDuration, float strength, float vibrato = 60f)
        {
            foreach (var slot in targets)
            {
                timeline.Add(startTime,
                    new ShakeCharacterTriggerMessage(slot, shakeDuration, strength, (int) vibrato));
            }
        }
        
        public static void PlayShake(TimelineList<PresentationMessageBase> timeline, float startTime, Slot target, float shakeDuration, float strength, float vibrato = 60f)
        {
            timeline.Add(startTime,
                new ShakeCharacterTriggerMessage(target, shakeDuration, strength, (int) vibrato));
        }

        /// <summary>
        /// Adds a PlayDamagedTriggerMessage, whose constructor takes hitData before the slot;
        /// prefab defaults to null.
        /// </summary>
        public static void PlayDamaged(TimelineList<PresentationMessageBase> timeline, float startTime, Slot target, CharacterHitData hitData, TriggerPrefab prefab = null)
        {
            timeline.Add(startTime, new PlayDamagedTriggerMessage(hitData, target, prefab));
        }

        /// <summary>
        /// Calls the single-slot form for each target, passing the same hitData and prefab
        /// references to every message.
        /// </summary>
        public static void PlayDamaged(TimelineList<PresentationMessageBase> timeline, float startTime, List<Slot> targets, CharacterHitData hitData, TriggerPrefab prefab = null)
        {
            foreach (var target in targets)
            {
                PlayDamaged(timeline, startTime, target, hitData, prefab);
            }
        }
        
        public static void PlayDamagedLeader(TimelineList<PresentationMessageBase> timeline, float startTime, Leader target, TriggerPrefab prefab = null)
        {
            timeline.Add(startTime, new PlayDamagedLeaderTriggerMessage(target, prefab));
        }

        public static void PlayDamagedLeader(TimelineList<PresentationMessageBase> timeline, float startTime, List<Leader> targets, TriggerPrefab prefab = null)
        {
            foreach (var target in targets)
            {
                PlayDamagedLeader(timeline, startTime, target, prefab);
            }
        }

        /// <summary>
        /// Adds the message only when timelinePrefab's EffectType is Timeline. Any other type logs
        /// a warning and adds nothing, and a null timelinePrefab throws NullReferenceException at
        /// the check.
        /// </summary>
        public static void PlayTimelineWaitForSecond(TimelineList<PresentationMessageBase> timeline, float startTime, List<Slot> targets, TriggerPrefab timelinePrefab, float expireTime)
        {
            if (timelinePrefab.EffectType == EffectType.Timeline)
            {
                timeline.Add(startTime, new PlayTimelineWaitForSecondTriggerMessage()
                {
                    Targets = targets,
                    ExpireTime = expireTime,
                    TimelinePrefab = timelinePrefab
                });
            } else
            {
                Debug.LogWarning($"{timelinePrefab.Prefab} 타임라인으로 설정된 프리팹이 아닙니다.");
            }
        }
        
        /// <summary>
        /// Camera shake with default duration 0.3, strength 0.3 and vibrato 60; here vibrato is
        /// already an int, unlike in PlayShake.
        /// </summary>
        public static void PlayCameraShake(TimelineList<PresentationMessageBase> timeline, float startTime, float duration = 0.3f, float strength = 0.3f, int vibrato = 60)
        {
            timeline.Add(startTime, new PlayCameraShakeTriggerMessage(duration, strength, vibrato));
        }

        /// <summary>
        /// Adds a UI prefab message at a fixed EffectUIPosition; targetPlayerNo is nullable and
        /// stays null when no player is given.
        /// </summary>
        public static void PlayPrefabUI(TimelineList<PresentationMessageBase> timeline, float startTime, TriggerPrefab prefab, EffectUIPosition position,
            PlayerNo? targetPlayerNo = null, Action<GameObject> initAction = null)
        {
            timeline.Add(startTime, new PlayPrefabUITriggerMessage(position, prefab, targetPlayerNo, initAction));
        }

        /// <summary>
        /// Unpacks the SetPlayerResourceCount into the message constructor: result count, change
        /// count, mute-voice flag, source slot, its PlayerNo and the optional pivot. These members
        /// are read when this helper runs, not when the timeline reaches startTime.
        /// </summary>
        public static void FireResourceToBoard(TimelineList<PresentationMessageBase> timeline, float startTime, 
            SetPlayerResourceCount setResource, Slot from, TriggerPrefab fromPivot = null)
        {
            timeline.Add(startTime, new FireResourceToBoardTriggerMessage(
                setResource.ResultResourceCount,
                setResource.ChangeResourceCount,
                setResource.IsMuteGetResourceVoice,
                from,
                setResource.PlayerNo,
                fromPivot
            ));
        }

        /// <summary>
        /// Adds a PlayActionTriggerMessage holding the slot and the callback; this helper passes
        /// the action on and never calls it.
        /// </summary>
        public static void PlayAction(TimelineList<PresentationMessageBase> timeline, float startTime, Slot target, Action<Slot> action)
        {
            timeline.Add(startTime, new PlayActionTriggerMessage(target, action));
        }
        
        public static void PlayAction(TimelineList<PresentationMessageBase> timeline, float startTime, List<Slot> targets, Action<Slot> action)
        {
            foreach (var target in targets)
            {
                timeline.Add(startTime, new PlayActionTriggerMessage(target, action));
            }
        }

        /// <summary>
        /// Generic builder for any TriggerPresentationMessageBase subclass with a parameterless
        /// constructor. It sets Trigger, From and Targets, then lets initAction fill the subclass
        /// fields. For example, CreateCustomMessage&lt;SilenceCharacterTriggerMessage&gt;(tl, 1f,
        /// trig, from, targets, m =&gt; m.ConditionID = 3) adds a message at 1 with ConditionID 3.
        /// </summary>
        public static void CreateCustomMessage<T>(
            TimelineList<PresentationMessageBase> timeline,
            float startTime, 
            TriggerPresentationData trigger, 
            Slot from,
            List<Slot> targets,
            Action<T> initAction = null
        ) where T : TriggerPresentationMessageBase, new()
        {
            var message = new T
            {
                Trigger = trigger,
                From = from,
                Targets = targets,
            };
            
            // initAction runs before Add, so the message is complete when it enters the timeline;
            // a null initAction is skipped.
            if (initAction != null)
            {
                initAction(message);
            }

            timeline.Add(startTime, message);
        }

        /// <summary>
        /// Adds a FireCombatProjectileMessage from attacker to defender using the given
        /// ProjectileData; Pivot stays null unless one is passed.
        /// </summary>
        public static void FireCombatProjectile(TimelineList<PresentationMessageBase> timeline, float startTime, 
            CombatTargetData attacker, CombatTargetData defender, ProjectileData projData, TriggerPrefab pivot = null)
        {
            timeline.Add(startTime, new FireCombatProjectileMessage
            {
                Attacker = attacker,
                Defender = defender,
                ProjectileData = projData,
                Pivot = pivot,
            });
        }

        /// <summary>
        /// Adds a CommonSideCutInMessage, mapping the isMyAttck argument to IsMyAttack and
        /// isRightSide to IsRightSide.
        /// </summary>
        public static void PlaySideCutIn(TimelineList<PresentationMessageBase> timeline, float startTime, string cardName, bool isRightSide, bool isMyAttck)
        {
            timeline.Add(startTime, new CommonSideCutInMessage()
            {
                CardName = cardName,
                IsRightSide = isRightSide,
                IsMyAttack = isMyAttck
            });
        }
        
        /// <summary>
        /// Passes every argument straight to FireTriggerProjectileMessage; by default both prefabs
        /// are null and playDamaged is true.
        /// </summary>
        public static void FireTriggerProjectile(
            TimelineList<PresentationMessageBase> timeline, float startTime, Slot from, Slot target, 
            ProjectileData projData, CharacterHitData hitData, TriggerPrefab firePivot = null, 
            TriggerPrefab hitPrefab = null, bool playDamaged = true)
        {
            timeline.Add(startTime, new FireTriggerProjectileMessage(from, target, projData, hitData, firePivot, hitPrefab, playDamaged));
        }
    }
}
