/*
 * Shows a side attack. The handler chooses the Left or Right prefab and recovery time from the
 * XZ-plane angle between the caster and the target position. It then swaps the caster's figure
 * sprite to its billboard2 asset and restores the original sprite when the recovery time ends. A
 * separate on-hit message plays hit feedback with the Hit prefab on the target.
 */
using ZenviRen;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule
    {
        [Melvezo.Handler]
        void OnHandle(MsMarvelAttackSideTriggerMessage msg)
        {
            var prefab = msg.Prefab;
            var timing = msg.Timing;

            var from = msg.From.transform.position;
            var target = msg.TargetPosition;

            var angle = TriggerPrefabHelper.CalculateXZPlaneAngle(from, target);
            // Angles below 135 choose the Right prefab and RecoverSpriteRight, and 135 or more
            // choose Left: 90 gives Right, 180 gives Left.
            var isLeft = angle < 135f;
            var usePrefab = isLeft ? prefab["Right"] : prefab["Left"];
            var recoverTime = isLeft ? timing["RecoverSpriteRight"] : timing["RecoverSpriteLeft"];

            var character = msg.From.Character;
            if (character == null)
                return;


            var img = character.FigureImageTransform.GetComponent<Image>();
            var origImg = img.sprite;
            img.sprite = AssetBundleManager.LoadCardAsset<Sprite>(character.Card.Name, "billboard2");
            var obj = PlayPrefab(msg.From, usePrefab);

            // The original sprite is captured before the swap so this callback can restore it as
            // it destroys the effect.
            DelayedCall(recoverTime, () =>
            {
                EffectTool.Destroy(obj);
                img.sprite = origImg;
            });
        }

        [Melvezo.Handler]
        void OnHandle(MsMarvelAttackSideOnHitTriggerMessage msg)
        {
            var prefab = msg.Trigger.TriggerPrefab;
            PlayDamaged(msg.Target.Character, msg.Trigger.HitData, prefab["Hit"]);
        }
    }
}
