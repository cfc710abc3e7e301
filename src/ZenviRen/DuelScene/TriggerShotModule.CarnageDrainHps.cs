/*
 * Plays a drain effect in three timed steps, all of which need a caster character. First the
 * caster's figure shakes with a strength, duration and vibrato read from the timing table. Then
 * Front, Back and Slot prefabs play on the caster, with Front showing the caster card's billboard
 * sprite. Finally every target that has a character fires projectiles toward the caster and plays
 * hit feedback.
 */
using ZenviRen;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using DG.Tweening;
using IxmeZa;
using UiParticles;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule
    {
        [Melvezo.Handler]
        void OnHandle(CarnageDrainHpsTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            var timing = msg.Trigger.TriggerTiming;

            var character = msg.From.Character;
            // Without a caster character nothing is scheduled, since the shake, the billboard
            // sprite and the projectile end point all come from it.
            if (character == null)
                return;

            DelayedCall(timing["ShakeStartTime"], () =>
            {
                character.FigureImageTransform.DOShakePosition(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"], 90, false, true);
            });

            DelayedCall(timing["EffectStartTime"], () =>
            {
                var front = PlayPrefab(msg.From, prefab["Front"]);
                var frontTarget = front.GetComponent<MainTextureTargetContainer>();
                if (frontTarget != null)
                    frontTarget.Apply(AssetBundleManager.LoadCardAsset<Sprite>(character.Card.Name, "billboard"));

                var back = PlayPrefab(msg.From, prefab["Back"]);
                back.transform.SetAsFirstSibling();
                PlayPrefab(msg.From, prefab["Slot"]);
            });

            DelayedCall(timing["PieceStartTime"], () =>
            {
                foreach (var target in msg.Targets)
                {
                    var c = target.Character;
                    if (c == null)
                        continue;

                    var p = target.Character.CharacterCenterTransform;

                    // PieceCount is stored as a float and truncated on each pass: 3.7 fires 3
                    // projectiles per target, and 0 fires none while the hit feedback below still
                    // plays.
                    for (var i = 0; i < (int)timing["PieceCount"]; ++i)
                    {
                        var pid = ProjectileFactory.CreateProjectile(msg.Trigger.ProjectileData);
                        pid.Fire(p.position, character.CharacterCenterTransform.position, null);
                    }

                    PlayDamaged(c, msg.Trigger.HitData);
                }
            });
        }
    }
}
