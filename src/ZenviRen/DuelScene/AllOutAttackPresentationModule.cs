/*
 * Turns each all-out attack message into its piece of the presentation: timelines whose prefab
 * paths come from the per-side sequence data, a group cut-in filled with the attackers' images,
 * side and character cut-ins, onomatopoeias and the hit counter. The option module decides whether
 * the counter and some of the onomatopoeias play. OnRegistered must run before the sub-player
 * handlers are needed, since it builds them from the scene objects and the injected battlefield
 * module. Each handler reads the message's IsMyLeaders flag to choose the attacker or defender
 * leader and the side's data.
 */
using EvtaRel;
using IxmeZa;
using Melvezo;
using UnityEngine;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Plays the all-out attack as its shots tell: the leaders' moves, the leader focus cut, the
    /// energy, the group and side cut-ins, the last character's cut-in, the onomatopoeias and the
    /// attack counter. Its sub-modules (speech bubbles, onomatopoeias, slot effects) listen for as
    /// long as it is registered.
    /// </summary>
    public class AllOutAttackPresentationModule : Module
    {
        [SceneObject("Root/Front Layers")]
        private Canvas frontLayerCanvas = null;

        [SceneObject("Root/Battlefield/SlotLayer")]
        private Transform slotLayer = null;

        [SceneObject("Root/Battlefield/CharacterLayer")]
        private Transform characterLayer = null;

        [Injection]
        private BattlefieldModule battlefieldModule = null;

        [Injection]
        private AllOutAttackOptionModule optionModule = null;

        /// <summary>
        /// Both are created with the module. The counter player is kept for the module's whole
        /// life, so OnUnregistering can reach the counter it is still showing.
        /// </summary>
        private readonly AllOutAttackSequenceDataGetter sequenceDataGetter = new AllOutAttackSequenceDataGetter();
        private readonly AllOutAttackAttackCounterPlayer attackCounterPlayer = new AllOutAttackAttackCounterPlayer();

        /// <summary>
        /// These three are null until OnRegistered builds them from FrontLayer, battlefieldModule
        /// and characterLayer.
        /// </summary>
        private AllOutAttackSpeechBubblePlayer speechBubblePlayer;
        private AllOutAttackOnomatopoeicPlayer onomatopoeicPlayer;
        private AllOutAttackBattlefieldSlotEffectPlayer slotEffectPlayer;

        /// <summary>
        /// The onomatopoeias a hit on the leader shows, one of them at random.
        /// </summary>
        private static readonly AllOutAttackOnomatopoeicType[] hitOnomatopoeicTypes =
        {
            AllOutAttackOnomatopoeicType.Blam,
            AllOutAttackOnomatopoeicType.Wham,
            AllOutAttackOnomatopoeicType.Boooom,
        };

        /// <summary>
        /// This is the parent for screen-wide timelines, onomatopoeias and cut-ins.
        /// </summary>
        private Transform FrontLayer => frontLayerCanvas.transform;

        public override void OnRegistered()
        {
            speechBubblePlayer = new AllOutAttackSpeechBubblePlayer(FrontLayer);
            onomatopoeicPlayer = new AllOutAttackOnomatopoeicPlayer();
            slotEffectPlayer = new AllOutAttackBattlefieldSlotEffectPlayer(battlefieldModule, characterLayer);

            speechBubblePlayer.RegisterSelf();
            onomatopoeicPlayer.RegisterSelf();
            slotEffectPlayer.RegisterSelf();
        }

        public override void OnUnregistering()
        {
            // The running counter is ended before the sub-players stop listening.
            attackCounterPlayer.KillCurrentAttackCounter();

            speechBubblePlayer.UnregisterSelf();
            onomatopoeicPlayer.UnregisterSelf();
            slotEffectPlayer.UnregisterSelf();
        }

        /// <summary>
        /// When isMyLeaders is true, my side attacks and the opponent's leader defends; when it is
        /// false, the two roles swap.
        /// </summary>
        private Leader AttackerLeader(bool isMyLeaders)
        {
            return isMyLeaders ? battlefieldModule.MyLeader : battlefieldModule.OpponentLeader;
        }

        private Leader DefenderLeader(bool isMyLeaders)
        {
            return isMyLeaders ? battlefieldModule.OpponentLeader : battlefieldModule.MyLeader;
        }

        /// <summary>
        /// "BATTLE LINE INITIATED" over the screen.
        /// </summary>
        [Handler]
        private void OnHandle(AllOutAttackShowFinishSentenceMessage msg)
        {
            AllOutAttackOnomatopoeicPlayer.PlayOnomatopoeic(FrontLayer, AllOutAttackOnomatopoeicType.BattleLineInitiated);
        }

        /// <summary>
        /// The attacker rises out of the board, while the defender and the board sink away.
        /// </summary>
        [Handler]
        private void OnHandle(AllOutAttackLeaderRisingUpMessage msg)
        {
            new AllOutAttackStartAttackerLeaderMoveSequence(AttackerLeader(msg.IsMyLeaders)).Play();
            new AllOutAttackStartDefenderLeaderMoveSequence(DefenderLeader(msg.IsMyLeaders)).Play();
            new AllOutAttackStartBattlefieldSlotMoveSequence(slotLayer, characterLayer, msg.IsMyLeaders).Play();
        }

        [Handler]
        private void OnHandle(AllOutAttackLeaderFocusMessage msg)
        {
            // The module keeps no reference to the sequence after this call.
            new AllOutAttackLeaderFocusSequence(FrontLayer, msg.IsMyLeaders, msg.Parameter).PlayAndDestroySelf();
        }

        [Handler]
        private void OnHandle(AllOutAttackCameraMoveMessage msg)
        {
            PlayTimeline(AllOutAttackSequencePrefabType.CameraMove, msg.IsMyLeaders, FrontLayer);
        }

        [Handler]
        private void OnHandle(AllOutAttackHideScreen msg)
        {
            PlayTimeline(AllOutAttackSequencePrefabType.HideScreen, msg.IsMyLeaders, FrontLayer);
        }

        /// <summary>
        /// The attacker's energy rises, in front of its billboard.
        /// </summary>
        [Handler]
        private void OnHandle(AllOutAttackEnergyUpMessage msg)
        {
            var helper = PlayTimeline(AllOutAttackSequencePrefabType.EnergyUp, msg.IsMyLeaders, AttackerLeader(msg.IsMyLeaders).BillboardTransform);
            // Skipped when the side has no EnergyUp prefab or the play fails. Moving the timeline
            // to the end of the billboard's children is what puts it in front.
            if (helper != null)
            {
                helper.transform.SetAsLastSibling();
            }
        }

        /// <summary>
        /// The energy comes down on every attacking character.
        /// </summary>
        [Handler]
        private void OnHandle(AllOutAttackEnergyDownMessage msg)
        {
            // The path is looked up once and shared by every slot's message. An empty
            // AttackerSlotEnumList dispatches nothing.
            var prefabPath = sequenceDataGetter.GetPrefabPath(AllOutAttackSequencePrefabType.EnergyDown, msg.IsMyLeaders);
            foreach (SlotEnum slotEnum in msg.AttackerSlotEnumList)
            {
                new AllOutAttackPlaySlotEffectMessage
                {
                    PrefabPath = prefabPath,
                    IsTimelinePrefab = true,
                    SlotEnum = slotEnum,
                }.Dispatch();
            }
        }

        /// <summary>
        /// One cut per attacker: the main attacker's first, then the others in order.
        /// </summary>
        [Handler]
        private void OnHandle(AllOutAttackGroupCutInMessage msg)
        {
            var attackerData = msg.AttackerData;
            // The formation's own prefab wins when it names one; otherwise the side's prefix is
            // followed by the attacker count, so three attackers give the prefix followed by 3. A
            // missing prefix yields just the number.
            var prefabPath = attackerData.Formation != null && attackerData.Formation.GroupCutInPrefab.IsNullOrEmpty() == false
                ? attackerData.Formation.GroupCutInPrefab
                : sequenceDataGetter.GetExtraKey(AllOutAttackExtraKeyType.AllOutAttackGroupCutInPrefabPrefix, msg.IsMyLeaders).GetString() + attackerData.NumAttackers();

            // Either early return leaves the cut-in playing without any images.
            var helper = DirectorTool.PlayOnce(prefabPath, FrontLayer);
            if (helper == null)
            {
                return;
            }

            var groupCutIn = new AllOutAttackGroupCutIn(helper.gameObject);
            var mainPanel = groupCutIn.GetMainCutInPanel();
            if (mainPanel == null)
            {
                return;
            }

            mainPanel.SetPanelImage(attackerData.MainAttacker.CardName, true);
            // Panel 0 is the main attacker's, so the rest fill panels 1, 2 and so on in order. The
            // loop stops at the shorter of the rest list and MaxCutNumber: with 5 rest attackers
            // and MaxCutNumber 3, only panels 1 to 3 get images. A missing panel is skipped and
            // later ones are still filled.
            for (int i = 0; i < attackerData.RestAttackers.Count && i < groupCutIn.MaxCutNumber; i++)
            {
                var panel = groupCutIn.GetCutInPanel(i + 1);
                if (panel != null)
                {
                    panel.SetPanelImage(attackerData.RestAttackers[i].CardName, true);
                }
            }
        }

        [Handler]
        private void OnHandle(AllOutAttackSideCutInMessage msg)
        {
            // IsRightSide alone chooses which side's prefab plays.
            var type = msg.IsRightSide ? AllOutAttackSequencePrefabType.RightCutIn : AllOutAttackSequencePrefabType.LeftCutIn;
            var helper = PlayTimeline(type, msg.IsMyLeaders, FrontLayer);
            if (helper != null)
            {
                TriggerPrefabHelper.InitializeSideCutIn(helper, msg.CardName);
            }
        }

        /// <summary>
        /// The last character's cut-in: its timeline slows down while the character says its
        /// finishing words, then runs on to its end.
        /// </summary>
        [Handler]
        private void OnHandle(AllOutAttackCharacterCutInMessage msg)
        {
            var parameter = msg.Parameter;
            var isMyLeaders = msg.IsMyLeaders;
            var helper = PlayTimeline(AllOutAttackSequencePrefabType.CharacterCutIn, isMyLeaders, FrontLayer);
            if (helper == null)
            {
                return;
            }

            TriggerPrefabHelper.InitializeSideCutIn(helper, parameter.CharacterName);

            // Both delays count from this moment, when the timeline starts. With start 1.0, scale
            // 0.2 and end 2.5, the span from 1.0 to 2.5 seconds runs at a fifth of normal speed.
            // If the end is not after the start, the reset fires first and the timeline stays
            // slowed.
            DOVirtualEx.DelayedCallFix(parameter.SlomoStartTime, () => helper.SetTimeScale(parameter.SlomoTimeScale), false);
            DOVirtualEx.DelayedCallFix(parameter.SlomoEndTime, () => helper.SetTimeScale(1f), false);

            // Without a finishing sentence, the slow-down still happens, but no bubble opens or
            // closes.
            if (parameter.FinishSentence.IsNullOrEmpty())
            {
                return;
            }

            DOVirtualEx.DelayedCallFix(parameter.ShowSpeechBubbleTime, () =>
            {
                // The offsets and scale are read when the bubble opens, not when the cut-in
                // starts. A missing scale gives 1 and a missing offset gives 0.
                float scale = sequenceDataGetter.GetExtraKey(AllOutAttackExtraKeyType.CharacterCutInSpeechBubbleScale, isMyLeaders).GetFloat(1f);
                new AllOutAttackShowSpeechBubbleMessage
                {
                    SpeechBubblePosition = new Vector3(
                        sequenceDataGetter.GetExtraKey(AllOutAttackExtraKeyType.CharacterCutInSpeechBubbleOffsetX, isMyLeaders).GetFloat(),
                        sequenceDataGetter.GetExtraKey(AllOutAttackExtraKeyType.CharacterCutInSpeechBubbleOffsetY, isMyLeaders).GetFloat(),
                        0f),
                    SpeechBubbleScale = new Vector3(scale, scale, 1f),
                    Description = new AllOutAttackShowSpeechBubbleDescription
                    {
                        SpeakerName = parameter.CharacterName,
                        UseAutomaticSpeechBubbleType = true,
                        IsSpeakingWithoutTail = true,
                        SpeechContents = parameter.FinishSentence,
                        DurationPerLetter = parameter.DurationPerCharacter,
                    },
                }.Dispatch();
            }, false);

            // The close is timed on its own, not from the sentence's length times
            // DurationPerCharacter.
            DOVirtualEx.DelayedCallFix(parameter.CloseSpeechBubbleTime, () =>
            {
                new AllOutAttackCloseSpeechBubbleMessage().Dispatch();
            }, false);
        }

        /// <summary>
        /// "n HIT" over the defending leader.
        /// </summary>
        [Handler]
        private void OnHandle(AllOutAttackPlayAttackCounterMessage msg)
        {
            // The option module sets this per attack. An option never set reads false, so the
            // counter plays only once DetermineOptions or SetOption has turned it on.
            if (optionModule.GetOption(BattlelineAttackType.UseAttackCount) == false)
            {
                return;
            }

            // The defender's billboard is both the target and, through its current position, the
            // starting point. The duration is 0 when the side's data has no AttackCount entry.
            var target = DefenderLeader(msg.IsMyLeaders).BillboardTransform;
            float duration = sequenceDataGetter.GetDuration(AllOutAttackSequencePrefabType.AttackCount, msg.IsMyLeaders);
            attackCounterPlayer.Play(target, target.position, msg.IsMyLeaders, Color.white, msg.AttackCount, duration);
        }

        [Handler]
        private void OnHandle(AllOutAttackPlayHitOnomatopoeicMessage msg)
        {
            if (optionModule.GetOption(BattlelineAttackType.UseAttackCountOnomatopoeic) == false)
            {
                return;
            }

            // The offset moves the word only along y. A missing offset gives 0 and a missing scale
            // gives 1.
            float offset = sequenceDataGetter.GetExtraKey(AllOutAttackExtraKeyType.HitOnLeaderOnomatopoeicOffset, msg.IsMyLeaders).GetFloat();
            float scale = sequenceDataGetter.GetExtraKey(AllOutAttackExtraKeyType.HitOnLeaderOnomatopoeicScale, msg.IsMyLeaders).GetFloat(1f);
            // With int bounds, Random.Range excludes the maximum, so the index is 0, 1 or 2, each
            // equally likely.
            var type = hitOnomatopoeicTypes[Random.Range(0, hitOnomatopoeicTypes.Length)];
            AllOutAttackOnomatopoeicPlayer.PlayOnomatopoeic(DefenderLeader(msg.IsMyLeaders).BillboardTransform, type, 1000, 0f, new Vector3(0f, offset, 0f), Vector3.one * scale);
        }

        /// <summary>
        /// The attack that finishes the leader: the finishing shot, with "KO", or "PERFECT" for a
        /// perfect finish.
        /// </summary>
        [Handler]
        private void OnHandle(AllOutAttackPlayFinishSequenceMessage msg)
        {
            // The finish shot always plays; only the KO or PERFECT word depends on
            // UseSmashOnomatopoeic, the same option as the smash word below.
            PlayTimeline(AllOutAttackSequencePrefabType.FinishShot, msg.IsMyLeaders, FrontLayer);

            if (optionModule.GetOption(BattlelineAttackType.UseSmashOnomatopoeic))
            {
                var type = msg.IsPerfect ? AllOutAttackOnomatopoeicType.Perfect : AllOutAttackOnomatopoeicType.KO;
                AllOutAttackOnomatopoeicPlayer.PlayOnomatopoeic(FrontLayer, type);
            }
        }

        [Handler]
        private void OnHandle(AllOutAttackPlaySmashSequenceMessage msg)
        {
            if (optionModule.GetOption(BattlelineAttackType.UseSmashOnomatopoeic))
            {
                AllOutAttackOnomatopoeicPlayer.PlayOnomatopoeic(FrontLayer, AllOutAttackOnomatopoeicType.Smash);
            }
        }

        /// <summary>
        /// The side's timeline of the type, under parent; null when the side has none.
        /// </summary>
        private PlayableDirectorHelper PlayTimeline(AllOutAttackSequencePrefabType type, bool isMyLeaders, Transform parent)
        {
            var prefabPath = sequenceDataGetter.GetPrefabPath(type, isMyLeaders);
            // A missing prefab type and an empty path both end here. PlayOnce's result is returned
            // as is, so it can be null too, and callers that use the helper check it.
            if (prefabPath.IsNullOrEmpty())
            {
                return null;
            }

            return DirectorTool.PlayOnce(prefabPath, parent);
        }
    }
}
