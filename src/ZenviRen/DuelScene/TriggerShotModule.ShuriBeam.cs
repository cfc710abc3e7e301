/*
 * Fires a beam from the caster to each target with a character, all at once with no timed steps.
 * The caster shakes, and one Start prefab plus one Beam prefab per target show their L child when
 * IsFirst is set and their R child otherwise. Each beam child is rotated toward the target's
 * center and stretched to reach it. Then hit feedback and the Hit prefab play on that target.
 */
using System;
using ZenviRen;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule
    {
        [Melvezo.Handler]
        void OnHandle(ShuriBeamTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;

            var character = msg.From.Character;
            if (character == null)
                return;

            character.FigureImageTransform.transform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"],
                (int)timing["ShakeVibrato"], 90, false, true);

            // One prefab carries both directions, and this shows exactly one of its L and R
            // children.
            Action<GameObject, bool> makeDir = (obj, isFirst) =>
            {
                var left = obj.FindChildByName("L");
                var right = obj.FindChildByName("R");

                left.SetActive(isFirst);
                right.SetActive(!isFirst);
            };

            var go = PlayPrefab(msg.From, prefab["Start"]);
            makeDir(go, msg.IsFirst);

            foreach (var target in msg.Targets)
            {
                var tc = target.Character;
                if (tc == null)
                    continue;

                var p = tc.CharacterCenterTransform.position;

                var beamTemplate = PlayPrefab(msg.From, prefab["Beam"]);
                makeDir(beamTemplate, msg.IsFirst);

                // This picks the same child that makeDir left active.
                var beam = beamTemplate.FindChildByName(!msg.IsFirst ? "R" : "L");
                var prevPosition = beam.transform.position;

                var rotationHelper = beam.GetComponent<EffectRotationHelper>();
                rotationHelper.Process(prevPosition, p);

                var prevDistance = Vector3.Distance(prevPosition, p);
                // The Y scale is the distance measured in slot heights: a distance of 3 with a
                // slot height of 1.5 gives a Y scale of 2.
                var scale = prevDistance / Slot.GetSize().y;
                beam.transform.localScale = new Vector3(1, scale, 1);

                PlayDamaged(tc, msg.Trigger.HitData);
                PlayPrefab(target, prefab["Hit"]);
            }
        }
    }
}
