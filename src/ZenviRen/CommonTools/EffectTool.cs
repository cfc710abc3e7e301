/*
 * Spawns pooled visual effects, attaches and configures an EffectController on each, registers it
 * with Holder and plays its SoundTag particle sounds on a lane. The PlayOnce, PlayOnceDelayed and
 * PlayLoop overloads each build a spawn delegate and pick a lane, then hand both to PlayInternal.
 * PlayInternal can postpone activation, initAction and sound through a delayed call, guarded by a
 * per-object token in PendingDelayed. Destroy undoes the Holder registration, cancels any pending
 * delayed start, stops the loop sound, then despawns the object to the pool or destroys it.
 */
using System;
using System.Collections.Generic;
using ZenviRen.DuelScene;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using Sound = ZenviRen.Sound;
using IxmeZa;
using ZenviRen.Presentation;

namespace ZenviRen.CommonTools
{
    /// <summary>
    /// 이펙트 재생시키는 도구
    /// </summary>
    public static class EffectTool
    {
        /// <summary>
        /// Maps each effect object to the token of its most recent delayed start; a callback only
        /// proceeds if its own token is still the stored one, so removing or overwriting the entry
        /// cancels it.
        /// </summary>
        private static readonly Dictionary<GameObject, object> PendingDelayed = new Dictionary<GameObject, object>();

        // 이펙트 재생의 중심
        private static GameObject PlayInternal(
            Func<GameObject> spawnFromPoolFunc,
            bool autoDestroy = true,
            Action<GameObject> initAction = null,
            Action onComplete = null,
            Sound.MusicLane lane = Sound.MusicLane.Center,
            bool muteSound = false,
            bool isDelayed = false,
            float delay = 0)
        {
            GameObject effectObject = spawnFromPoolFunc();
            effectObject.SetActive(true);

            // Passed by ref, so Process may substitute a different object; every later step, and
            // the return value, use whatever it leaves here.
            EffectPolisher.Process(ref effectObject);

            // Settings are reassigned on every play, so a reused pooled object never keeps the
            // autoDestroy or onComplete of its previous use.
            EffectController effect = effectObject.GetOrAddComponent<EffectController>();
            effect.SelfDestroyAfterComplete = autoDestroy;
            effect.OnComplete = onComplete;
            
            // Registration happens before the delay branch, so a delayed effect is tracked by
            // Holder even while it is still hidden.
            Holder.Add(effect);
            
            if (isDelayed)
            {
                // Hidden straight after spawning and processing; the caller receives this
                // inactive, not yet initialised object, and initAction only runs later in the
                // callback.
                effectObject.SetActive(false);
                object delayToken = new object();
                PendingDelayed[effectObject] = delayToken;
                
                DOVirtualEx.DelayedCallFix(delay, () =>
                {
                    // Example: delayed start A stores token tA, then the object is destroyed
                    // (entry removed) and respawned with delayed start B storing tB; when A fires
                    // it finds tB, not tA, and returns without touching the object.
                    if (!PendingDelayed.TryGetValue(effectObject, out object current) || current != delayToken)
                        return;
                    // Removed before activation so the entry does not outlive the start it guards.
                    PendingDelayed.Remove(effectObject);
                    effectObject.SetActive(true);
                    initAction?.Invoke(effectObject);

                    Sound.SoundTag tag = effectObject.GetComponent<Sound.SoundTag>();

                    if (!muteSound && tag != null)
                    {
                        tag.PlaySoundGroup(Sound.SoundType.Particle, lane);
                        tag.PlaySoundGroup(Sound.SoundType.ParticleLoop, lane);
                    }
                });

                return effectObject;
            }
            
            // Immediate path: initAction runs before sound, on an already active object.
            initAction?.Invoke(effectObject);
            
            Sound.SoundTag soundTag = effectObject.GetComponent<Sound.SoundTag>();

            if (!muteSound && soundTag != null)
            {
                soundTag.PlaySoundGroup(Sound.SoundType.Particle, lane);
                soundTag.PlaySoundGroup(Sound.SoundType.ParticleLoop, lane);
            }

            return effectObject;
        }

        public static void Destroy(GameObject effectObj)
        {
            // Reverses the Holder.Add done in PlayInternal.
            Holder.Remove(effectObj.GetComponent<EffectController>());
            // Cancels a pending delayed start so its callback cannot reactivate an object that is
            // being despawned.
            PendingDelayed.Remove(effectObj);
            
            Sound.SoundTag soundTag = effectObj.GetComponent<Sound.SoundTag>();
            if (soundTag != null)
            {
                soundTag.StopLoop();
            }

            PrefabTag tag = effectObj.GetComponent<PrefabTag>();

            // Only objects whose PrefabTag asks for pooling go back to the pool; anything without
            // a tag is destroyed outright.
            if (tag != null && tag.UsePool)
            {
                EffectPrefabPool.Despawn(effectObj, true);
            }
            else
            {
                UnityEngine.Object.Destroy(effectObj);
            }
        }

        /// <summary>
        /// Plays the named part (a child) of an effect that is already playing: the part is shown
        /// and its particles play. With keepAlive, the effect no longer removes itself when it
        /// completes.
        /// </summary>
        public static GameObject PlayKeepAlive(GameObject effectObj, string partName, bool keepAlive)
        {
            // Applied before the child lookup, so keepAlive takes effect even when partName is not
            // found and null is returned.
            if (keepAlive)
            {
                effectObj.GetOrAddComponent<EffectController>().SelfDestroyAfterComplete = false;
            }

            var part = effectObj.FindChildByName(partName);
            if (part == null)
            {
                return null;
            }

            part.SetActive(true);
            // includeInactive is true, so particle systems under still-inactive descendants are
            // also found; only the part object itself is activated here.
            foreach (var particle in part.GetComponentsInChildren<ParticleSystem>(true))
            {
                particle.Play();
            }
            return part;
        }

        /// <summary>
        /// Lets every particle of the effect draw whatever masks lie over it, inactive parts
        /// included.
        /// </summary>
        public static void DisableMaskEffect(GameObject effectObj)
        {
            foreach (var particleRenderer in effectObj.GetComponentsInChildren<ParticleSystemRenderer>(true))
            {
                particleRenderer.maskInteraction = SpriteMaskInteraction.None;
            }
        }

        public static float GetTotalDuration(GameObject gameObject)
        {
            // Adds a controller if none exists, so this never returns from a missing component.
            EffectController effect = gameObject.GetOrAddComponent<EffectController>();
            return effect.Duration;
        }

        public static float GetDuration(string path)
        {
            // Reads the duration from the pool's original prefab instead of a spawned instance, so
            // nothing is spawned; a controller may be added to that original.
            GameObject original = EffectPrefabPool.GetOriginal(path);
            return original.GetOrAddComponent<EffectController>().Duration;
        }

        // 반복 재생
        public static GameObject PlayLoop(string effectPrefabName, Transform parent = null, Action<GameObject> initAction = null)
        {
            // Spawning is deferred to PlayInternal, which calls this delegate exactly once.
            Func<GameObject> spawnFunc = () => EffectPrefabPool.Spawn(effectPrefabName, parent);

            Sound.MusicLane lane = Sound.MusicLane.Center;

            if (parent != null)
            {
                // Lane order: the Column of the owning Character's Slot, else the Column of the
                // nearest Slot ancestor, else Center. Example: a parent under a Character whose
                // Slot.Column is 2 gives (MusicLane)2; the int is cast with no range check.
                Character characterComponent = parent.GetComponentInParent<Character>();

                if (characterComponent != null && characterComponent.Slot != null)
                {
                    lane = (Sound.MusicLane)characterComponent.Slot.Column;
                }
                else
                {
                    Slot slotComponent = parent.GetComponentInParent<Slot>();

                    if (slotComponent != null)
                    {
                        lane = (Sound.MusicLane)slotComponent.Column;
                    }
                }
            }

            // autoDestroy is false, so a looping effect lasts until Destroy is called on it.
            return PlayInternal(spawnFunc, autoDestroy: false, initAction: initAction, lane: lane);
        }

        public static GameObject PlayLoop(string effectPrefabName, Vector3 position, Quaternion rotation, Action<GameObject> initAction = null)
        {
            Func<GameObject> spawnFunc = () => EffectPrefabPool.Spawn(effectPrefabName, position: position, rotation: rotation);

            // With no parent, the lane comes from the world position instead.
            Sound.MusicLane lane = Sound.SoundModule.CalculateLaneByPosition(position);

            return PlayInternal(spawnFunc, autoDestroy: false, initAction: initAction, lane: lane);
        }

        // 딜레이 후, 단발성 재생
        public static GameObject PlayOnceDelayed(string effectPrefabName, float delay, Transform parent = null, bool autoDestroy = true, Action<GameObject> initAction = null, Action onComplete = null, bool muteSound = false)
        {
            Func<GameObject> spawnFunc = () => EffectPrefabPool.Spawn(effectPrefabName, parent);

            // Same lane selection as PlayLoop; Center is kept when parent is null or has neither a
            // Character with a Slot nor a Slot above it.
            Sound.MusicLane lane = Sound.MusicLane.Center;

            if (parent != null)
            {
                Character characterComponent = parent.GetComponentInParent<Character>();

                if (characterComponent != null && characterComponent.Slot != null)
                {
                    lane = (Sound.MusicLane) characterComponent.Slot.Column;
                }
                else
                {
                    Slot slotComponent = parent.GetComponentInParent<Slot>();

                    if (slotComponent != null)
                    {
                        lane = (Sound.MusicLane) slotComponent.Column;
                    }
                }
            }

            // The delay applies to activation, initAction and sound; spawning, processing and
            // Holder registration happen at once.
            return PlayInternal(spawnFunc, 
                autoDestroy: autoDestroy,
                initAction: initAction,
                onComplete: onComplete,
                lane: lane,
                muteSound: muteSound,
                isDelayed: true,
                delay: delay);
        }

        // 단발성 재생
        public static GameObject PlayOnce(string effectPrefabName, Transform parent = null, bool autoDestroy = true, Action<GameObject> initAction = null, Action onComplete = null, bool muteSound = false)
        {
            Func<GameObject> spawnFunc = () => EffectPrefabPool.Spawn(effectPrefabName, parent);

            Sound.MusicLane lane = Sound.MusicLane.Center;

            if (parent != null)
            {
                Character characterComponent = parent.GetComponentInParent<Character>();

                if (characterComponent != null && characterComponent.Slot != null)
                {
                    lane = (Sound.MusicLane)characterComponent.Slot.Column;
                }
                else
                {
                    Slot slotComponent = parent.GetComponentInParent<Slot>();

                    if (slotComponent != null)
                    {
                        lane = (Sound.MusicLane)slotComponent.Column;
                    }
                }
            }

            // Arguments are positional in PlayInternal's parameter order; isDelayed stays false,
            // so everything happens immediately.
            return PlayInternal(spawnFunc, autoDestroy, initAction, onComplete, lane, muteSound);
        }

        public static GameObject PlayOnce(string effectPrefabName, Transform parent, Vector3 position, Quaternion rotation, bool autoDestroy = true, Action<GameObject> initAction = null, Action onComplete = null)
        {
            Func<GameObject> spawnFunc = () => EffectPrefabPool.Spawn(effectPrefabName, parent, position: position, rotation: rotation);

            Sound.MusicLane lane = Sound.MusicLane.Center;

            if (parent != null)
            {
                Character characterComponent = parent.GetComponentInParent<Character>();

                if (characterComponent != null && characterComponent.Slot != null)
                {
                    lane = (Sound.MusicLane)characterComponent.Slot.Column;
                }
                else
                {
                    Slot slotComponent = parent.GetComponentInParent<Slot>();

                    if (slotComponent != null)
                    {
                        lane = (Sound.MusicLane)slotComponent.Column;
                    }
                }
            }
            // muteSound is not passed here, so a present SoundTag always plays.
            return PlayInternal(spawnFunc, autoDestroy, initAction, onComplete, lane);
        }

        public static GameObject PlayOnce(string effectPrefabName, Vector3 position, Quaternion rotation, bool autoDestroy = true, Action<GameObject> initAction = null, Action onComplete = null)
        {
            Func<GameObject> spawnFunc = () => EffectPrefabPool.Spawn(effectPrefabName, position: position, rotation: rotation);

            // Lane derived from position only, because this overload has no parent to inspect.
            Sound.MusicLane lane = Sound.SoundModule.CalculateLaneByPosition(position);

            return PlayInternal(spawnFunc, autoDestroy, initAction, onComplete, lane);
        }
    }
}
