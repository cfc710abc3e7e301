/*
 * Clip asset for SendMessageTrack. ScriptPlayable.Create clones the serialized Behaviour, which
 * holds the event name, and the clone is initialized with the owner object before frames run.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    public class SendMessagePlayable : PlayableAsset, ITimelineClipAsset
    {
        public SendMessageBehaviour Behaviour = new SendMessageBehaviour();

        public ClipCaps clipCaps { get { return ClipCaps.None; } }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var scriptPlayable = ScriptPlayable<SendMessageBehaviour>.Create(graph, Behaviour);
            var behaviour = scriptPlayable.GetBehaviour();
            behaviour.Initialize(go);

            return scriptPlayable;
        }
    }
}
