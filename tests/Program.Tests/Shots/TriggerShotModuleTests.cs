/*
 * Plays combat shots in the test scene. A CombatPresentationData is filled with prefab and timing
 * entries, and the CombatShotFactory module turns it into a shot. The tests then either step the
 * Scheduler frame by frame or read the timed messages of the built shot directly. Effects are
 * found by a name fragment, either among a slot's child transforms or among every ParticleSystem,
 * so each test prefab path carries its own name. Combat messages are also dispatched on their own,
 * without a shot, to show what PlayPrefabCombatMessage does when the target or the prefab is
 * missing and where it parents what it spawns.
 */
using System;
using System.Linq;
using EvtaRel;
using Melvezo;
using UnityEngine;
using Xunit;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using Scheduler = ZenviRen.Presentation.Scheduler;

namespace Program.Tests.Shots
{
    /// <summary>
    /// The duel's attacks as the duel scene plays them: the combat shot factory makes the shot,
    /// the scheduler sends its messages, and the trigger shot module (internal, made as the Duel
    /// state makes it) plays their effects.
    /// </summary>
    public class TriggerShotModuleTests : ShotTestBase
    {
        [Fact]
        public void AnAttackPlaysItsStartEffectOnTheAttackerAndItsHitEffectOnTheDefender()
        {
            // Slot1 sends the attack and Slot8 receives it; with no Type or ShotName set on the
            // data, the factory is expected to give the default melee shot, as asserted below.
            var attacker = GetSlot(SlotEnum.Slot1);
            var defender = GetSlot(SlotEnum.Slot8);
            var data = new CombatPresentationData();
            data.Prefab["Start"] = SlotEffect("Prefabs/FX/Fx_Test_Start");
            data.Prefab["Hit"] = SlotEffect("Prefabs/FX/Fx_Test_Hit");

            var shot = GameSystem.FindModule<CombatShotFactory>().CreateShot(new CombatTargetData(attacker), new CombatTargetData(defender), data);
            Assert.IsType<DefaultMeleeCombat>(shot);
            Scheduler.Add(shot);

            // The flags are OR-ed on every frame because an effect may exist for only some of the
            // frames, so a single check at the end could miss it; hitOnAttacker catches a hit
            // effect parented under the wrong slot.
            bool startOnAttacker = false, hitOnDefender = false, hitOnAttacker = false;
            // 300 frames of 1/30 s give 10 seconds of scheduler time for the whole shot to play
            // out.
            for (int frame = 0; frame < 300; frame++)
            {
                Scheduler.Update(1f / 30);
                // GetComponentsInChildren(true) includes inactive children, so an effect counts
                // even while its object is inactive.
                startOnAttacker |= attacker.GetComponentsInChildren<Transform>(true).Any(t => t.name.Contains("Fx_Test_Start"));
                hitOnDefender |= defender.GetComponentsInChildren<Transform>(true).Any(t => t.name.Contains("Fx_Test_Hit"));
                hitOnAttacker |= attacker.GetComponentsInChildren<Transform>(true).Any(t => t.name.Contains("Fx_Test_Hit"));
                EngineHost.Frame();
            }

            Assert.True(startOnAttacker);
            Assert.True(hitOnDefender);
            Assert.False(hitOnAttacker);
        }

        [Theory]
        [InlineData("RangeCombatAtPivotShot")]
        [InlineData("ShouLaoCombatLeaderShot")]
        [InlineData("ThrowMultipleKnifeCombatLeaderShot")]
        [InlineData("MultipleProjectileCombatLeaderShot")]
        public void ARangedAttackWithAStartDelayPlaysItsStartEffectWhenItFires(string shotName)
        {
            // Each listed ShotName is a range shot; the 1 s start delay and the 0.5 s backstep
            // make the fire time nonzero, so a start effect left at time 0 would show.
            var data = new CombatPresentationData { Type = CombatPresentationType.Range, ShotName = shotName, ProjectileData = new ProjectileData() };
            data.ProjectileData.Projectiles[ProjectileType.Default] = new ProjectileBaseData { Duration = 0.3f };
            data.RangeAttackData.Backstep.BackstepDuration = 0.5f;
            data.Timing["AttackStartTime"] = 1f;
            data.Prefab["Start"] = SlotEffect("Prefabs/FX/Fx_Test_Start");
            data.Prefab["Hit"] = SlotEffect("Prefabs/FX/Fx_Test_Hit");

            var shot = GameSystem.FindModule<CombatShotFactory>().CreateShot(new CombatTargetData(GetSlot(SlotEnum.Slot1)), new CombatTargetData(GetSlot(SlotEnum.Slot8)), data);
            // Build fills the timed message list without playing it; each pair's Key is its time
            // in seconds.
            shot.Build();

            var messages = shot.GetMessages().ToList();
            float start = messages.Single(p => p.Value is PlayPrefabCombatMessage m && m.Prefab == data.Prefab["Start"]).Key;
            // Either fire message counts, so one check covers all four shot names; Single throws
            // unless exactly one message matches.
            float fire = messages.Single(p => p.Value is FireCombatProjectileMessage || p.Value is FireMultipleProjectileCombatLeaderMessage).Key;
            // Expected fire time 1.5 = AttackStartTime 1 + BackstepDuration 0.5, compared to 3
            // decimal places, and the start effect must play at that same time.
            Assert.Equal(1.5f, fire, 3);
            Assert.Equal(fire, start, 3);
        }

        [Fact]
        public void DeathloksLeaderAttackFiresItsCountOfMissiles()
        {
            var from = GetSlot(SlotEnum.Slot1);
            // Slot.Link attaches a Character instance to the sending slot; the target is the
            // opponent leader object found by its path, with a Leader added if it has none.
            Slot.Link(from, UnityEngine.Object.Instantiate(IxmeZa.BundleResources.Load<Character>("Prefabs/UI/Character")));
            var leader = GameObject.Find("Root/Battlefield/SlotLayer/OpponentLeaderTargets/OpponentLeader").GetOrAddComponent<Leader>();
            // Missile type with Count 3 and Delay 0.1 s, and random offsets of zero, so exactly
            // three distinct missile objects are expected.
            var data = new CombatPresentationData { ProjectileData = new ProjectileData { ProjectileType = ProjectileType.Missile } };
            data.ProjectileData.Projectiles[ProjectileType.Missile] = new ProjectileBaseData
            {
                ProjectilePrefab = "Prefabs/FX/Fx_Test_Missile", Duration = 0.5f,
                FloatData = { ["Count"] = 3, ["Delay"] = 0.1f, ["RandomOffsetX"] = 0f, ["RandomOffsetY"] = 0f },
            };
            data.Prefab["Pivot"] = SlotEffect("Prefabs/FX/Fx_Test_Pivot");

            new DeathlokCombatLeaderMessage { From = from, Leader = leader, Data = data }.Dispatch();

            // A set of GameObjects gathers missiles over 60 frames, so a missile seen in several
            // frames counts once and missiles spawned at different times are all caught.
            var missiles = new System.Collections.Generic.HashSet<GameObject>();
            for (int frame = 0; frame < 60; frame++)
            {
                EngineHost.Frame();
                missiles.UnionWith(UnityEngine.Object.FindObjectsOfType(typeof(ParticleSystem)).Cast<ParticleSystem>().Where(p => p.name.Contains("Fx_Test_Missile")).Select(p => p.gameObject));
            }

            Assert.Equal(3, missiles.Count);
        }

        [Fact]
        public void AnEffectMessageWithNoTargetOrPrefabPlaysNothing()
        {
            var slot = GetSlot(SlotEnum.Slot1);
            // init counts its calls and keeps the spawned object, so the asserts can tell whether
            // anything was instantiated.
            GameObject spawned = null;
            int inits = 0;
            Action<GameObject> init = go => { inits++; spawned = go; };

            new PlayPrefabCombatMessage { Target = null, Prefab = SlotEffect("Prefabs/FX/Fx_Test"), InitAction = init }.Dispatch();
            new PlayPrefabCombatMessage { Target = new CombatTargetData(slot), Prefab = null, InitAction = init }.Dispatch();
            // Neither message with a missing target or a missing prefab reached InitAction.
            Assert.Equal(0, inits);

            new PlayPrefabCombatMessage { Target = new CombatTargetData(slot), Prefab = SlotEffect("Prefabs/FX/Fx_Test"), InitAction = init }.Dispatch();
            // With both set, InitAction has already run once when Dispatch returns, with no
            // waiting.
            Assert.Equal(1, inits);
            Assert.NotNull(spawned);
            // The spawned object sits directly under the slot's transform.
            Assert.Same(slot.transform, spawned.transform.parent);
        }
    }
}
