using System;
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Presentation;

namespace ZenviRen.CommonTools
{
    /// <summary>
    /// Plays timeline effects: a copy of the prefab from EffectPrefabPool, played through its
    /// PlayableDirectorHelper, which is returned.
    /// </summary>
    public static class DirectorTool
    {
        /// <summary>
        /// The ActionPool name that AddMotion fills.
        /// </summary>
        private const string MOTION_ACTION = "Motion";

        // The centre of every play. A copy used before starts again from zero with no actions
        // and no completion of its last play. initAction runs before playback starts.
        private static PlayableDirectorHelper PlayInternal(
            string prefabPath,
            Func<GameObject> spawnFromPoolFunc,
            bool autoDestroy = true,
            Action<GameObject> initAction = null,
            Action onComplete = null,
            bool isLocal = false,
            bool overrideColor = false,
            bool isLoop = false,
            float delay = 0)
        {
            GameObject effectObject = spawnFromPoolFunc();
            if (effectObject == null)
            {
                return null;
            }

            if (overrideColor)
            {
                RestoreColors(effectObject, EffectPrefabPool.GetOriginal(prefabPath));
            }

            PlayableDirectorHelper helper = effectObject.GetOrAddComponent<PlayableDirectorHelper>();
            helper.ActionPool = new ActionPool();
            helper.Reset();

            if (isLoop)
            {
                // Each run starts over as soon as it ends, until Destroy.
                helper.SetOnComplete(() =>
                {
                    helper.Reset();
                    helper.Play();
                });
            }
            else
            {
                // The caller's onComplete runs first; an auto-destroyed copy then goes back.
                helper.SetOnComplete(() =>
                {
                    onComplete?.Invoke();
                    if (autoDestroy)
                    {
                        Destroy(effectObject);
                    }
                });
            }

            // A local effect keeps to its own clock: the presentation's time jumps and speed
            // don't reach it.
            if (!isLocal)
            {
                Holder.Add(helper);
            }

            initAction?.Invoke(effectObject);

            if (delay > 0)
            {
                helper.DelayedPlay(delay);
            }
            else
            {
                helper.Play();
            }

            return helper;
        }

        /// <summary>
        /// The copy's graphics take the colours of the prefab's, wherever its last play left them.
        /// </summary>
        private static void RestoreColors(GameObject effectObject, GameObject original)
        {
            if (original == null)
            {
                return;
            }

            Graphic[] originalGraphics = original.GetComponentsInChildren<Graphic>(true);
            Graphic[] graphics = effectObject.GetComponentsInChildren<Graphic>(true);
            for (int i = 0; i < graphics.Length && i < originalGraphics.Length; i++)
            {
                graphics[i].color = originalGraphics[i].color;
            }
        }

        public static PlayableDirectorHelper PlayOnce(this string prefabPath, Transform parent = null, Action<GameObject> initAction = null, Action onComplete = null, bool autoDestroy = true, bool isLocal = false, bool overrideColor = false)
        {
            Func<GameObject> spawnFunc = () => EffectPrefabPool.Spawn(prefabPath, parent);

            return PlayInternal(prefabPath, spawnFunc, autoDestroy, initAction, onComplete, isLocal, overrideColor);
        }

        public static PlayableDirectorHelper PlayOnce(this string prefabPath, Vector3 position, Quaternion rotation, Action<GameObject> initAction = null, Action onComplete = null, bool autoDestroy = true)
        {
            Func<GameObject> spawnFunc = () => EffectPrefabPool.Spawn(prefabPath, position: position, rotation: rotation);

            return PlayInternal(prefabPath, spawnFunc, autoDestroy, initAction, onComplete);
        }

        /// <summary>
        /// Spawned at once and held at its start until delay has passed.
        /// </summary>
        public static PlayableDirectorHelper PlayOnceDelayed(string prefabPath, Transform parent, float delay, Action<GameObject> initAction = null, Action onComplete = null, bool autoDestroy = true)
        {
            Func<GameObject> spawnFunc = () => EffectPrefabPool.Spawn(prefabPath, parent);

            return PlayInternal(prefabPath, spawnFunc, autoDestroy, initAction, onComplete, delay: delay);
        }

        /// <summary>
        /// Plays over and over until Destroy; a completion set on the helper replaces the repeat.
        /// </summary>
        public static PlayableDirectorHelper PlayLoop(string prefabPath, Transform parent = null, Action<GameObject> initAction = null)
        {
            Func<GameObject> spawnFunc = () => EffectPrefabPool.Spawn(prefabPath, parent);

            return PlayInternal(prefabPath, spawnFunc, autoDestroy: false, initAction: initAction, isLoop: true);
        }

        /// <summary>
        /// Runs the action at the timeline's "Motion" action clip; one the timeline never reaches
        /// runs when it ends, as every action does.
        /// </summary>
        public static void AddMotion(Action action, PlayableDirectorHelper helper)
        {
            helper.ActionPool[MOTION_ACTION] = duration => action();
        }

        public static void Destroy(GameObject effectObj)
        {
            if (effectObj == null)
            {
                return;
            }

            PlayableDirectorHelper helper = effectObj.GetComponent<PlayableDirectorHelper>();
            if (helper != null)
            {
                Holder.Remove(helper);
                helper.Pause();
            }

            EffectPrefabPool.Despawn(effectObj, true);
        }
    }
}
