/*
 * Clip asset that holds serialized recruit settings. CreatePlayable creates a fresh
 * RecruitActionBehaviour without a template and copies the player, slot, card name and
 * quick-recruit flag into it, because the behaviour keeps these values private.
 */
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    public class RecruitActionPlayable : PlayableAsset, ITimelineClipAsset
    {
        [SerializeField] private PlayerNo playerNo;
        [SerializeField] private SlotEnum slotEnum;
        [SerializeField] private string cardName;
        [SerializeField] private bool isQuickRecruit = false;

        public ClipCaps clipCaps { get { return ClipCaps.None; } }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var scriptPlayable = ScriptPlayable<RecruitActionBehaviour>.Create(graph);
            var behaviour = scriptPlayable.GetBehaviour();
            behaviour.Initialize(playerNo, slotEnum, cardName, isQuickRecruit);

            return scriptPlayable;
        }
    }
}
