using System;
using DG.Tweening;
using EvtaRel;
using IxmeZa;
using MoreMountains.NiceVibrations;
using UnityEngine;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule
    {
        /// <summary>
        /// Holds the sequence for one frame, so an effect spawned as it starts has set itself up
        /// before the sequence moves it.
        /// </summary>
        void AppendEffectStartDelay(Sequence sequence)
        {
            sequence.AppendIntervalFix(Time.deltaTime);
        }

        /// <summary>
        /// Shakes the game camera as a PlayCameraShakeTriggerMessage does (one shake at a time).
        /// </summary>
        void ShakeCamera(float duration, float strength, int vibrato)
        {
            OnHandle(new PlayCameraShakeTriggerMessage(duration, strength, vibrato));
        }

        /// <summary>
        /// A trigger skill's blow has landed: the device gives a heavy jolt.
        /// </summary>
        void OnAppliedTriggerSkillEffect()
        {
            new VibrateDeviceMsg
            {
                Haptic = HapticTypes.HeavyImpact,
                VibrationConfig = VibrationModule.VibrationConfig.Duel,
            }.Dispatch(null);
        }

        /// <summary>
        /// The slot's character, if a trigger's blow has left it with no HP, leaves the board (a
        /// character the duel has already taken off, or one still standing, is left alone).
        /// </summary>
        void DieOnSlot(Slot slot)
        {
            var character = slot.Character;
            if (character == null || character.GetHp() > 0)
            {
                return;
            }

            Slot.Unlink(slot, character);
            slot.DetermineBackState(PlayerNo.Neutral);
            character.PlayDisappearance();
        }

        /// <summary>
        /// PlayPrefab under the transform, moved to where the pivot prefab places itself under it;
        /// initAction then gets the played effect.
        /// </summary>
        GameObject PlayPrefabAt(Transform parent, TriggerPrefab prefab, TriggerPrefab pivot, Action<GameObject> initAction)
        {
            var obj = PlayPrefab(parent, prefab);
            if (obj == null)
            {
                return null;
            }

            var pivotObject = EffectPrefabPool.Spawn(pivot.Prefab, parent);
            obj.transform.position = pivotObject.transform.position;
            EffectPrefabPool.Despawn(pivotObject);

            initAction?.Invoke(obj);
            return obj;
        }
    }
}
