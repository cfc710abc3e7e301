using System.Collections.Generic;
using UnityEngine;
using ZenviRen.CommonTools;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule
    {
        /// <summary>
        /// Runs a routine that waits between its steps (OnceUtil).
        /// </summary>
        void StartCoroutine(IEnumerator<OnceUtil.Coroutine> routine)
        {
            OnceUtil.Start(routine);
        }

        /// <summary>
        /// Plays the effect once under parent, moved by offset.
        /// </summary>
        GameObject PlayOnce(string prefabPath, Transform parent, Vector3 offset = default(Vector3))
        {
            var obj = EffectTool.PlayOnce(prefabPath, parent);
            if (obj != null)
            {
                obj.transform.localPosition += offset;
            }
            return obj;
        }
    }
}
