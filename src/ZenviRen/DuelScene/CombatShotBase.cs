/*
 * Provides the shared base for combat shots, which queue presentation messages on a timeline keyed
 * by start time. A shot is built from the presentation data plus attacker and defender; subclasses
 * fill in phase timings and queue effect messages, and the helpers here add the attack,
 * projectile, hit and start-blink messages. SetBattleLog and SetFinalAttackFlag return the shot
 * for chaining, and the final-attack flag is read when the hit message is created.
 */
using System.Collections.Generic;
using UnityEngine;
using Melvezo;
using ZenviRen.Presentation;
using static ZenviRen.Data.DB;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries what a projectile needs: both targets, the projectile data and an optional pivot
    /// prefab to fire from.
    /// </summary>
    public class FireCombatProjectileMessage : PresentationMessageBase
    {
        public CombatTargetData Defender;
        public CombatTargetData Attacker;
        public ProjectileData ProjectileData;
        public TriggerPrefab Pivot;
    }

    public abstract class CombatShotBase : PresentationShotBase
    {
        protected readonly CombatTargetData Attacker;
        protected readonly CombatTargetData Defender;
        protected readonly CombatPresentationData Data;

        protected CombatShotBase(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
        {
            Attacker = attacker;
            Defender = defender;
            Data = data;

            // The opening blink is on by default only when the defender is a leader; callers can
            // change it through the public setter before building.
            UseStartBlink = defender.IsLeader;
        }

        /// <summary>
        /// OnHitStart and OnReturnEnd are filled in by subclasses, and GetHitTiming returns
        /// OnHitStart unless overridden.
        /// </summary>
        protected float OnHitStart { get; set; }
        protected float OnReturnEnd { get; set; }
        protected bool IsFinalAttack { get; set; }

        public bool UseStartBlink { get; set; }

        /// <summary>
        /// Callers read these with the dictionary indexer, so a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        protected Dictionary<string, TriggerPrefab> Prefab
        {
            get
            {
                return Data.Prefab;
            }
        }

        protected Dictionary<string, float> Timing
        {
            get
            {
                return Data.Timing;
            }
        }

        protected virtual void CreateMeleeAttackMessage(float startTime)
        {
            messages.Add(startTime, new CharacterMeleeAttackMessage
            {
                CardID = Attacker.CardID,
                PresentationData = Data.MeleeAttackData,
                TargetSlotEnum = Defender.SlotEnum,
                ShowRedBlink = Defender.PlayRedBlink,
            });
        }

        protected virtual void CreateRangeAttackMessage(float startTime)
        {
            messages.Add(startTime, new CharacterRangeAttackMessage
            {
                CardID = Attacker.CardID,
                PresentationData = Data.RangeAttackData,
                TargetSlotEnum = Defender.SlotEnum,
            });
        }

        /// <summary>
        /// The pivot is null when the data has no Pivot entry.
        /// </summary>
        protected virtual void CreateProjectileMessage(float startTime)
        {
            messages.Add(startTime, new FireCombatProjectileMessage
            {
                Attacker = Attacker,
                Defender = Defender,
                ProjectileData = Data.ProjectileData,
                Pivot = Prefab.GetOrDefault("Pivot", null),
            });
        }

        /// <summary>
        /// Chooses the leader or character hit shot from Defender.IsLeader and merges it in at
        /// startTime; for a leader it also queues a battleline hit message carrying IsFinalAttack
        /// at that same time.
        /// </summary>
        protected void CreateHitMessage(float startTime)
        {
            PresentationShotBase hitShot;

            if (Defender.IsLeader)
            {
                hitShot = new DefaultLeaderHitCombatShot(Defender, IsFinalAttack);
            }
            else
            {
                hitShot = new DefaultCharacterHitCombatShot(Data, Defender);
            }

            Merge(hitShot, startTime);

            if (Defender.IsLeader)
            {
                messages.Add(startTime, new BattlelineAttackHitMessage()
                {
                    IsFinalAttack = IsFinalAttack,
                });
            }
        }

        /// <summary>
        /// Queued at time zero, ahead of any attack start delay.
        /// </summary>
        protected void CreateStartBlinkMessage()
        {
            messages.Add(0f, new CombatStartEffect()
            {
                From = Attacker.GetSlot(),
                Data = Data,
            });
        }

        public virtual float GetHitTiming()
        {
            return OnHitStart;
        }

        /// <summary>
        /// Queues the attack log at time zero and, when the defender's Hp is zero or less, a
        /// knockout log at the same time; Hp 0 gives both entries, Hp 3 only the first.
        /// </summary>
        public CombatShotBase SetBattleLog()
        {
            var attackerName = Attacker.Name;
            var defenderName = Defender.Name;
            var battleLog = BattleLogFactory.AttackAlone(attackerName, defenderName);
            messages.Add(0f, new ShowBattleLog(battleLog));

            var defenderHealth = Defender.Hp;

            if (defenderHealth <= 0)
            {
                var battleLog2 = BattleLogFactory.KnockOut(Defender.Name);
                messages.Add(0f, new ShowBattleLog(battleLog2));
            }
            return this;
        }

        /// <summary>
        /// Has to be set before CreateHitMessage runs, since that is when the flag is read.
        /// </summary>
        public CombatShotBase SetFinalAttackFlag(bool flag)
        {
            IsFinalAttack = flag;
            return this;
        }
    }
}
