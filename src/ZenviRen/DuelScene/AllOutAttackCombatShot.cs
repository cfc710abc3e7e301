/*
 * Turns the combat results of an all-out attack into one presentation timeline, using the
 * inherited duration as a running cursor and messages as time-stamped events. Each combat, in
 * order, first gets a cut-in: side cut-ins alternate sides, and the last combat can get a
 * character cut-in instead. It then gets the attack itself: an optional interrupt, the attack shot
 * from CombatShotFactory, and counter and hit messages at the hit time. Per-card attack counts are
 * filled before any shot is built and are read while each attack is made. The cut-in parameter
 * class works out how long the finish line is shown and how far the cut-in's slow section is
 * stretched to fit it.
 */
using System.Collections.Generic;
using System.Linq;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using Melvezo;
using Sirenix.Utilities;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    internal class AllOutAttackCombatShot : PresentationShotBase
    {
        private readonly CombatShotFactory combatShotFactory;
        private readonly AllOutAttackAttackerData attackerData;
        private readonly bool isAttackerMyLeader;
        private readonly bool isFinish;
        private readonly bool isPerfect;
        private readonly float leftCutInDuration;
        private readonly float rightCutInDuration;
        private readonly bool showCutIn;
        private readonly bool showCharacterCutIn;
        private readonly bool showKO;

        /// <summary>
        /// Per card ID, how many of that card's attacks have been built so far. It is incremented
        /// before each attack message, so it holds the 1-based ordinal of the current attack.
        /// </summary>
        private readonly Dictionary<int, int> currentAttackCount = new Dictionary<int, int>();
        /// <summary>
        /// Per card ID, how many combats that card attacks in. It is filled once and not changed
        /// afterwards; attackers A, B, A give A:2, B:1.
        /// </summary>
        private readonly Dictionary<int, int> totalAttackCount = new Dictionary<int, int>();
        /// <summary>
        /// Running 1-based index across all attacks, sent as the attack counter message.
        /// </summary>
        private int combatShotCounter;

        public AllOutAttackCombatShot(bool isAttackerMyLeader, AllOutAttackAttackerData attackerData, bool isFinish, bool isPerfect, float leftCutInDuration, float rightCutInDuration, bool showCutIn, bool showCharacterCutIn, bool showKO)
        {
            this.attackerData = attackerData;
            this.isAttackerMyLeader = isAttackerMyLeader;
            this.isFinish = isFinish;
            this.isPerfect = isPerfect;
            this.leftCutInDuration = leftCutInDuration;
            this.rightCutInDuration = rightCutInDuration;
            this.showCutIn = showCutIn;
            this.showCharacterCutIn = showCharacterCutIn;
            this.showKO = showKO;
            combatShotFactory = GameSystem.FindModule<CombatShotFactory>();

            // The counts must exist before the shots are built, because MakeCombatShot increments
            // and MakeAttackMessage reads both dictionaries by card ID.
            InitializeAttackCounts();
            MakeCombatShots();
        }

        private void InitializeAttackCounts()
        {
            foreach (var combat in attackerData.CombatResults)
            {
                int cardID = combat.Attacker.CardID;
                if (!currentAttackCount.ContainsKey(cardID))
                {
                    currentAttackCount[cardID] = 0;
                }

                if (!totalAttackCount.ContainsKey(cardID))
                {
                    totalAttackCount[cardID] = 1;
                }
                else
                {
                    totalAttackCount[cardID] = totalAttackCount[cardID] + 1;
                }
            }

            currentAttackCount.ForEach(c => { Debug.Log(" - " + c.Key + " : " + c.Value); });
            totalAttackCount.ForEach(c => { Debug.Log(" - " + c.Key + " : " + c.Value); });
        }

        private void MakeCombatShots()
        {
            // The first cut-in comes from the right, then sides alternate by combat index: right,
            // left, right, and so on.
            bool isRightSide = true;
            for (var i = 0; i < attackerData.CombatResults.Count; i++)
            {
                bool isLastAttack = i == attackerData.CombatResults.Count - 1;
                // The cut-in's Merge result becomes the cursor before the attack is added, so the
                // attack is placed after the cut-in.
                PlayCutIn(isLastAttack, isRightSide, attackerData.CombatResults[i].Attacker.CardName);
                MakeCombatShot(attackerData.CombatResults[i], isLastAttack);
                isRightSide = !isRightSide;
            }
        }

        private void MakeCombatShot(CombatPerSlotLeaderResult combat, bool isLastAttack)
        {
            // Both counters move before any message is built, so a card's first attack reports 1,
            // not 0.
            combatShotCounter++;
            currentAttackCount[combat.Attacker.CardID]++;
            
            // The finish or smash sequence is queued at the current cursor, ahead of the last
            // attack's interrupt and shot, so it starts together with them.
            if (isLastAttack && showKO)
            {
                PlayLastAttackOnomatopoeic();
            }

            MakeAttackMessage(combat, isLastAttack);
        }

        /// <summary>
        /// The perfect flag only reaches the finish sequence; a last attack that does not finish
        /// plays the smash sequence. Both are built with zero length and Merge's result is not
        /// kept, so the cursor does not move.
        /// </summary>
        private void PlayLastAttackOnomatopoeic()
        {
            if (isFinish)
            {
                var playFinish = new AllOutAttackPlayFinishSequenceShot(isAttackerMyLeader, 0f, isPerfect);
                Merge(playFinish, duration);
            }
            else
            {
                var playSmash = new AllOutAttackPlaySmashSequenceShot(isAttackerMyLeader, 0f);
                Merge(playSmash, duration);
            }
        }

        private void PlayCutIn(bool isLastAttack, bool isRightSide, string characterName)
        {
            // With cut-ins off nothing is added here; MakeAttackMessage pads each attack by an
            // extra 0.5 instead.
            if (!showCutIn)
            {
                return;
            }

            // Only the last attack can get the character cut-in, and only when that flag is set;
            // otherwise it gets a side cut-in like the others.
            if (isLastAttack && showCharacterCutIn)
            {
                PlayCharacterCutIn(characterName);
            }
            else
            {
                PlaySideCutIn(characterName, isRightSide);
            }
        }

        private void PlayCharacterCutIn(string characterName)
        {
            var cutInShot = new AllOutAttackPlayCharacterCutInShot(isAttackerMyLeader, characterName);
            duration = Merge(cutInShot, duration); // AllOutAttackPlayCharacterCutInShot 시간 필요함
        }

        private void PlaySideCutIn(string characterName, bool isRightSide)
        {
            // Right and left cut-ins have separate lengths, and because the side alternates, these
            // lengths interleave across the attacks.
            float cutInDuration = isRightSide ? rightCutInDuration : leftCutInDuration;
            duration = Merge(new AllOutAttackPlaySideCutInShot(isAttackerMyLeader, cutInDuration, isRightSide, characterName), duration);
        }

        private void MakeAttackMessage(CombatPerSlotLeaderResult combat, bool isLastAttack)
        {
            var characterResult = combat.Attacker;

            // The query gets this card's ordinal and total: for the second A in A, B, A it sends
            // AttackCount 2 and TotalAttckCount 2.
            var interruptQuery = new BattleLineAttackInterruptQuery
            {
                CardID = characterResult.CardID,
                AttackCount = currentAttackCount[characterResult.CardID],
                TotalAttckCount = totalAttackCount[characterResult.CardID],
            };
            if(interruptQuery.Query(null))
            {
                // Remark : ! 연출 Duration 증가 전에 ( 이 다음에 ) 연출 메시지 추가해야함.
                messages.Add(duration, new BattleLineAttackInterruptMessage
                {
                    CardID = characterResult.CardID
                });

                // Moving the cursor past the interrupt places the attack shot after the interrupt
                // message.
                duration += interruptQuery.InterruptDuration;
            }

            // Shot
            var attackShot = combatShotFactory.CreateShot(combat, isLastAttack);
            // Merge's result is ignored; the cursor only advances to the hit time, so the next
            // cut-in or attack overlaps the rest of this attack shot.
            Merge(attackShot, duration);

            // 타격 타이밍이 기준이라서 타격감보다 늦게 나올 수 도 있고, 빨리 나갈 수도 있음
            duration += attackShot.GetHitTiming();

            // 이 아래는 Shot이 아니라 Message 일뿐임.
            messages.Add(duration, new AllOutAttackPlayAttackCounterMessage { AttackCount = combatShotCounter, IsMyLeaders = isAttackerMyLeader});
            // The counter and hit messages share the hit time. The hit onomatopoeia plays for
            // every attack, while the finish or smash sequence is only for the last one.
            messages.Add(duration, new AllOutAttackPlayHitOnomatopoeicMessage { IsMyLeaders = isAttackerMyLeader});
            // Example: an attack starting at 2.0 with hit timing 0.4, no interrupt and cut-ins on
            // puts its messages at 2.4 and leaves the cursor at 2.5. With cut-ins off the cursor
            // ends at 3.0.
            duration += 0.1f;

            if (!showCutIn)
            {
                duration += 0.5f;
            }
        }
    }

    /// <summary>
    /// Character cut-in for the last attacker: its message waits for half of the camera move plus
    /// the leader hit, and the shot then lasts for the parameter's total duration.
    /// </summary>
    public class AllOutAttackPlayCharacterCutInShot : PresentationShotBase
    {
        public AllOutAttackPlayCharacterCutInShot(bool isMyLeaders, string characterName)
        {
            var parameter = new AllOutAttackCharacterCutInParameter(characterName, isMyLeaders);
            float delayForCameraMoving = 0.3f; // AllOutAttackPlayerLeaderShot의 카메라 움직임 시간을 0.3f초 고정. 슬로우 걸릴때 0.4f
            duration += (delayForCameraMoving + LeaderHitDuration()) * 0.5f; // 리더 공격 모션의 중간쯤에 보여주기 위해 딜레이를 추가

            // With a LeaderHitDuration of 0.5, the message lands (0.3 + 0.5) * 0.5 = 0.4 after the
            // shot's start.
            messages.Add(duration, new AllOutAttackCharacterCutInMessage { Parameter = parameter, IsMyLeaders = isMyLeaders });

            // The total includes the stretched slow section, so a longer finish sentence makes
            // this shot longer and delays the next attack.
            duration += parameter.TotalDuration;
        }

        private float LeaderHitDuration()
        {
            return PresentationDataRepository.Data.Leader.LeaderHitDuration;
        }
    }

    /// <summary>
    /// Timing for the character cut-in. The card's translated finish sentence is shown in a speech
    /// bubble, and the cut-in timeline's slow section is stretched to the bubble's full length. All
    /// values are computed once in the constructor, from sequence extra keys with fallbacks passed
    /// to GetFloat.
    /// </summary>
    public class AllOutAttackCharacterCutInParameter
    {
        private float durationPerCharacter;
        private float showSpeechBubbleTime;
        private float closeSpeechBubbleTime;
        private float slomoTimeScale;
        private float slomoStartTime;
        private float slomoEndTime;
        private float totalDuration;
        private bool isMyLeaders;

        private readonly AllOutAttackSequenceDataGetter sequenceDataGetter = new AllOutAttackSequenceDataGetter();
        private float timelineDuration;

        public AllOutAttackCharacterCutInParameter(string characterName, bool isMyLeaders)
        {
            CharacterName = characterName;
            this.isMyLeaders = isMyLeaders;
            Initialize();
        }

        public string CharacterName { get; private set; }

        public string FinishSentence { get; private set; }

        /// <summary>
        /// The public timings are the raw values times TimeScale; Initialize sets TimeScale to 1,
        /// so they equal the raw values.
        /// </summary>
        public float DurationPerCharacter => durationPerCharacter * TimeScale;

        public float ShowSpeechBubbleTime => showSpeechBubbleTime * TimeScale;

        public float CloseSpeechBubbleTime => closeSpeechBubbleTime * TimeScale;

        public float SlomoTimeScale => slomoTimeScale * TimeScale;

        public float SlomoStartTime => slomoStartTime * TimeScale;

        public float SlomoEndTime => slomoEndTime * TimeScale;

        public float TotalDuration => totalDuration * TimeScale;

        public float TimeScale { get; private set; }

        /// <summary>
        /// The sentence must be read first, because the speech, slow section and total values all
        /// depend on its length.
        /// </summary>
        private void Initialize()
        {
            timelineDuration = sequenceDataGetter.GetDuration(AllOutAttackSequencePrefabType.CharacterCutIn, isMyLeaders);

            FinishSentence = GetTranslatedCharacterFinishSentence();

            durationPerCharacter = sequenceDataGetter.GetExtraKey(AllOutAttackExtraKeyType.CharacterCutInDurationPerCharacter, isMyLeaders).GetFloat(0.02f);
            showSpeechBubbleTime = DelayBeforeSpeech(); // Speech 표시 시각은 TimeScale을 적용받지 않음
            // Example with the fallbacks and a 30-character sentence: speech takes 30 * 0.02 =
            // 0.6, so the bubble shows at 1.0 and closes at 1.0 + 0.6 + 0.1 = 1.7.
            closeSpeechBubbleTime = showSpeechBubbleTime + SpeechDuration() + DelayAfterSpeech();

            // SlomoTimeScale, SlomoStartTime,SlomoEndTime 모두 TimelineDuration 기준으로 계산이 되어야하기 때문에 TimeScale을 고려하지 않은 값이 되어야함
            slomoStartTime = sequenceDataGetter.GetExtraKey(AllOutAttackExtraKeyType.CharacterCutInSlomoStartTime, isMyLeaders).GetFloat(1.1f);
            slomoEndTime = slomoStartTime + SpeechBubbleTotalDuration(); // 대사 출력과 TimelineDuration을 맞추기 위해 SpeechBubbleTotalDuration의 시간만큼 슬로우가 진행되도록 함
            slomoTimeScale = CalcSlomoTimeScale();

            // TotaiDuration도 SpeechBubbleTotalDuration에 따라서 변하기 때문에 TimeScale을 고려하면 안됨
            totalDuration = timelineDuration - SlomoSectionDuration() + SpeechBubbleTotalDuration();
            TimeScale = 1.0f;
        }

        private float SpeechDuration()
        {
            // An empty sentence gives zero, which leaves only the delay after speech and the scale
            // animation.
            return FinishSentence.Length * durationPerCharacter;
        }

        /// <summary>
        /// The full bubble time is the text, the pause after it and the bubble's scale animation;
        /// it also sets the length of the slow section.
        /// </summary>
        private float SpeechBubbleTotalDuration()
        {
            return SpeechDuration() + DelayAfterSpeech() + CutsceneDataRepository.PresentationData.SpeechBubbleScaleDuration;
        }

        private float DelayBeforeSpeech()
        {
            return sequenceDataGetter.GetExtraKey(AllOutAttackExtraKeyType.DelayBeforeShowCharacterCutInSpeechBubble, isMyLeaders).GetFloat(1.0f);
        }

        private float DelayAfterSpeech()
        {
            return sequenceDataGetter.GetExtraKey(AllOutAttackExtraKeyType.DelayAfterCharacterCutInSpeechBubbleClosed, isMyLeaders).GetFloat(0.1f);
        }

        /// <summary>
        /// Length of the slow section in unscaled timeline time, read again from the extra keys:
        /// 1.81 - 1.1 = 0.71 with the fallbacks. The total duration swaps this span for the
        /// bubble's length, so a 2.0 timeline with a 1.0 bubble gives 2.0 - 0.71 + 1.0 = 2.29.
        /// </summary>
        private float SlomoSectionDuration()
        {
            float slomoEndTimeBase = sequenceDataGetter.GetExtraKey(AllOutAttackExtraKeyType.CharacterCutInSlomoEndTime, isMyLeaders).GetFloat(1.81f);
            float slomoStartTimeBase = sequenceDataGetter.GetExtraKey(AllOutAttackExtraKeyType.CharacterCutInSlomoStartTime, isMyLeaders).GetFloat(1.1f);

            return slomoEndTimeBase - slomoStartTimeBase;
        }

        private float CalcSlomoTimeScale()
        {
            float speechBubbleTotalDuration = SpeechBubbleTotalDuration();
            // Playback speed over the slow section, chosen so the section lasts as long as the
            // bubble and floored at 0.1. A 0.71 section with a 1.0 bubble gives 0.71, and any
            // bubble longer than 7.1 hits the floor.
            return Mathf.Max(0.1f, SlomoSectionDuration() / speechBubbleTotalDuration);
        }

        /// <summary>
        /// Looks up the card by the character name passed in. A missing card or a null translation
        /// both give an empty string, so the length math never sees null.
        /// </summary>
        private string GetTranslatedCharacterFinishSentence()
        {
            CardData data = CardDataRepository.GetCardData(CharacterName);
            string sentenceKey = null;
            if (data != null)
            {
                sentenceKey = LocalizationDataRepository.TranslateText(data.finishWordKey);
            }

            sentenceKey = sentenceKey ?? string.Empty;
            return sentenceKey;
        }
    }

    /// <summary>
    /// The message sits at the shot's start and the shot lasts the given length. The parameter
    /// shadows the inherited field, hence this.duration.
    /// </summary>
    public class AllOutAttackPlaySideCutInShot : PresentationShotBase
    {
        public AllOutAttackPlaySideCutInShot(bool isMyLeaders, float duration, bool isRightSide, string characterName)
        {
            messages.Add(this.duration, new AllOutAttackSideCutInMessage() { CardName = characterName, IsRightSide = isRightSide, IsMyLeaders = isMyLeaders });
            this.duration += duration;
        }
    }

    /// <summary>
    /// The message is at time 0 of the shot and the length is whatever the caller passes;
    /// AllOutAttackCombatShot passes 0.
    /// </summary>
    public class AllOutAttackPlayFinishSequenceShot : PresentationShotBase
    {
        public AllOutAttackPlayFinishSequenceShot(bool isMyLeaders, float presentationDuration, bool isPerfect)
        {
            messages.Add(0.0f, new AllOutAttackPlayFinishSequenceMessage() { IsMyLeaders = isMyLeaders, IsPerfect = isPerfect});
            duration += presentationDuration;
        }
    }

    /// <summary>
    /// Same shape as the finish shot, without the perfect flag.
    /// </summary>
    public class AllOutAttackPlaySmashSequenceShot : PresentationShotBase
    {
        public AllOutAttackPlaySmashSequenceShot(bool isMyLeaders, float presentationDuration)
        {
            messages.Add(0.0f, new AllOutAttackPlaySmashSequenceMessage() { IsMyLeaders = isMyLeaders});
            duration += presentationDuration;
        }
    }
}
