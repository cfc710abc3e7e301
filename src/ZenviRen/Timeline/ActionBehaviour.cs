/*
 * Runs a named callback from Helper.ActionPool once per activation, passing the clip's duration in
 * seconds. It then clears Active, so later frames of the same clip do nothing.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace ZenviRen.Timeline
{
    [System.Serializable]
    public class ActionBehaviour : TimelineScriptObject
    {
        public string ActionName;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (Active == false)
                return;

            if (Helper == null)
                return;

            // An unknown name is only logged. Active is still cleared below, so the miss is
            // reported once.
            if (Helper.ActionPool.ContainsKey(ActionName))
            {
                var duration = (float)playable.GetDuration();
                Helper.ActionPool[ActionName](duration);
            }
            else
            {
                Debug.Log($"Helper.ActionPool에 {ActionName}가 없습니다.");
            }

            Active = false;
        }
    }
}
