/*
 * Each test builds a trigger's presentation data by hand, with its timing keys, easings and test
 * effect prefabs, starts it either as a shot on the scheduler or as a dispatched trigger message,
 * and steps time in 1/30 s frames. In each frame the scheduler is updated before the engine frame,
 * so that anything it spawned is in the hierarchy when the test looks. Effects are found by
 * searching the scene for names containing the test prefab's name. Seat places a linked character
 * on a slot laid out on a 300-unit grid, and Play advances a fixed number of seconds.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EvtaRel;
using IxmeZa;
using UnityEngine;
using Xunit;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using Scheduler = ZenviRen.Presentation.Scheduler;

namespace Program.Tests.Shots
{
    /// <summary>
    /// A trigger as the duel scene plays it: the trigger's shot is scheduled, the scheduler sends
    /// its messages, and the trigger shot module (internal, made as the Duel state makes it) plays
    /// the trigger's own effect at its timing.
    /// </summary>
    public class TriggerHandlerTests : ShotTestBase
    {
        [Fact]
        public void ATriggersStartEffectPlaysOnItsSourceSlotAtItsStartTime()
        {
            var from = GetSlot(SlotEnum.Slot2);
            var trigger = new TriggerPresentationData("Surtur") { Duration = 2f };
            // The start effect is due at 0.5 s into a 2 s trigger.
            trigger.TriggerTiming["EffectStartTime"] = 0.5f;
            trigger.TriggerTiming["TotalDuration"] = 2f;
            trigger.TriggerPrefab["Start"] = SlotEffect("Prefabs/FX/Fx_Test_SurturStart");

            Scheduler.Add(new SurturTriggerShot(trigger, from));

            // -1 marks "not seen yet"; the loop ends on the first sighting or after 60 frames (2
            // s).
            float firstSeen = -1f;
            for (int frame = 0; frame < 60 && firstSeen < 0f; frame++)
            {
                Scheduler.Update(1f / 30);
                EngineHost.Frame();
                // The search includes inactive children, so a spawned effect counts even before it
                // is shown.
                if (from.GetComponentsInChildren<Transform>(true).Any(t => t.name.Contains("Fx_Test_SurturStart")))
                {
                    // This is the time at the end of the frame, so frame index 14 reads as 15/30 =
                    // 0.5 s.
                    firstSeen = (frame + 1) / 30f;
                }
            }

            // Together with the next assert, this accepts a first sighting in [0.5 s, 1 s): no
            // earlier than the set start time, and with up to half a second of lag.
            Assert.True(firstSeen >= 0.5f, "the start effect played at " + firstSeen + "s, before its start time");
            Assert.True(firstSeen < 1f, "the start effect did not play by 1s");
        }

        [Fact]
        public void AMeteorStrikeSpreadsItsIndicatorsOverTheBoard()
        {
            var trigger = new TriggerPresentationData("MeteorStrike") { Duration = 2f };
            trigger.TriggerTiming["IndleTime"] = 0.2f;
            trigger.TriggerTiming["MeteorStartTime"] = 0.2f;
            trigger.TriggerTiming["HitStartTime"] = 0.5f;
            trigger.TriggerEasing["MeteorEasing"] = Ease.Linear;

            // This trigger is started through its message rather than added to the scheduler
            // directly.
            new MeteorStrikeTriggerMessage { From = GetSlot(SlotEnum.Slot2), Trigger = trigger }.Dispatch();
            Play(1f);

            var spots = GameObject.Find("Root").GetComponentsInChildren<Transform>(true)
                .Where(t => t.name.Contains("Fx_Duel_MeteorStrike_Indi")).Select(t => t.localPosition).ToList();
            Assert.Equal(25, spots.Count);
            // All 25 indicators must sit at different local positions; a repeated spot would
            // shrink the distinct count.
            Assert.Equal(25, spots.Distinct().Count());
        }

        [Fact]
        public void APumpkinBombThrownAtTwoColumnsKnocksOutEveryTarget()
        {
            // Two targets in column 0 and two in column 1, all at 0 HP; the thrower stands behind.
            var thrower = Seat(SlotEnum.Slot11);
            var targets = new[] { SlotEnum.Slot1, SlotEnum.Slot4, SlotEnum.Slot2, SlotEnum.Slot5 }.Select(Seat).ToList();
            var trigger = new TriggerPresentationData("PumpkinBombDelivery") { Duration = 2f };
            // Every timing step gets the same short 0.2 s, so the whole throw finishes well inside
            // the 12 s played below.
            foreach (var key in new[] { "EffectStartTime", "Top", "InsideSafety", "DownSafety", "Interval2" })
            {
                trigger.TriggerTiming[key] = 0.2f;
            }
            trigger.TriggerPrefab["Pivot"] = SlotEffect("Prefabs/FX/Fx_Test_Pivot");
            trigger.TriggerPrefab["Bomb"] = SlotEffect("Prefabs/FX/Fx_Test_Bomb");
            trigger.TriggerPrefab["BoomDirector"] = SlotEffect("Prefabs/FX/Fx_Test_Boom");

            new PumpkinBombDeliveryTriggerMessage { From = thrower, Targets = targets, Trigger = trigger }.Dispatch();
            Play(12f);

            // A knocked-out character is no longer linked to its slot.
            Assert.All(targets, slot => Assert.Null(slot.Character));
        }

        [Fact]
        public void ATacticalRetrievalPlaysItsEffectsOnItsTargetSlots()
        {
            var targets = new List<Slot> { GetSlot(SlotEnum.Slot1), GetSlot(SlotEnum.Slot6) };
            // The targets are placed far apart, so each effect can be matched to one slot by its x
            // position.
            targets[0].transform.position = new Vector3(-300f, 0f, 0f);
            targets[1].transform.position = new Vector3(300f, 300f, 0f);
            var trigger = new TriggerPresentationData("TacticalRetrieval") { Duration = 2f };
            foreach (var key in new[] { "DroneStartTime", "BoxDropStartTime", "BoxDropShakeDuration", "BoxDropDuration", "SpeedlineStartTime", "BoxOpenStartTime" })
            {
                trigger.TriggerTiming[key] = 0.2f;
            }
            // The resources fly to the board after what is watched here.
            trigger.TriggerTiming["GetResourceStartTime"] = 5f;
            trigger.TriggerEasing["BoxDropShakeEasing"] = Ease.Linear;
            foreach (var key in new[] { "Drone", "BoxDrop", "Speedline", "Recruit" })
            {
                trigger.TriggerPrefab[key] = SlotEffect("Prefabs/FX/Fx_Test_" + key);
            }

            new TacticalRetrievalTriggerMessage_Remake { From = GetSlot(SlotEnum.Slot11), Targets = targets, Trigger = trigger }.Dispatch();

            // The effects are blank timelines that last no time: each is seen on the frame it plays.
            var recruits = new List<Vector3>();
            var speedlines = new List<Vector3>();
            for (int frame = 0; frame < 30; frame++)
            {
                Scheduler.Update(1f / 30);
                EngineHost.Frame();
                var effects = GameObject.Find("Root").GetComponentsInChildren<Transform>();
                // The search is made after each frame because a zero-length effect is only present
                // on the frame it plays.
                recruits.AddRange(effects.Where(t => t.name.Contains("Fx_Test_Recruit")).Select(t => t.position));
                speedlines.AddRange(effects.Where(t => t.name.Contains("Fx_Test_Speedline")).Select(t => t.position));
            }

            // The recruit effect appears at this fixed offset from its target slot's position.
            var offset = new Vector3(-0.3f, -1f, 0f);
            // Sorting both sides by x pairs each recruit with its slot: -300 comes first, then
            // 300.
            Assert.Equal(targets.Select(slot => slot.transform.position + offset).OrderBy(p => p.x), recruits.OrderBy(p => p.x));
            // Only one speedline plays, and it is placed on one of the two targets.
            Assert.Contains(Assert.Single(speedlines), targets.Select(slot => slot.transform.position));
        }

        /// <summary>
        /// A character (its gauge at 0 HP) recruited on the slot, which stands 300 units apart from
        /// its neighbours.
        /// </summary>
        private static Slot Seat(SlotEnum slotEnum)
        {
            var slot = GetSlot(slotEnum);
            slot.Initialize((int)slotEnum, PlayerNo.Player1);
            // A slot's grid cell gives its position, so Column 2, Row 1 lands at (600, 300, 0).
            slot.transform.position = new Vector3(slot.Column * 300f, slot.Row * 300f, 0f);
            var character = Object.Instantiate(BundleResources.Load<Character>("Prefabs/UI/Character"), GameObject.Find("Root/Battlefield/CharacterLayer").transform);
            // The slot number goes into the card's second argument as 100 plus the number, giving
            // each seated character a different value.
            character.Initialize(new CardDesc("Hulk", 100 + (int)slotEnum, 1, PlayerNo.Player1, 1), true);
            character.transform.position = slot.transform.position;
            // The link is what the pumpkin bomb test checks: after a knockout, the slot's
            // Character is null.
            Slot.Link(slot, character);
            return slot;
        }

        private static void Play(float seconds)
        {
            // The time accumulates in float steps of 1/30, so one second runs about 30 frames,
            // possibly one more because of rounding.
            for (float time = 0f; time < seconds; time += 1f / 30)
            {
                Scheduler.Update(1f / 30);
                EngineHost.Frame();
            }
        }
    }
}
