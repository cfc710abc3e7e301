/*
 * Builds the leader speech step used when the leader popup is off. It chooses the finishing or
 * announcing voice, derives a bubble time from the speech length and queues a speech bubble for
 * the attacking side's leader. The shot itself advances only a fixed 0.3 seconds.
 */
using IxmeZa;
using ZenviRen.Cutscene;
using ZenviRen.Presentation;
using UnityEngine;
using static ZenviRen.DuelScene.Leader;

namespace ZenviRen
{
    namespace DuelScene
    {
        //-----------------------------------------------
        /// <summary>
        /// 攻撃リーダーの声カットを表すクラス.
        /// </summary>
        //-----------------------------------------------
        public class AllOutAttackLeaderSpeechShot : PresentationShotBase
        {
            //-------------------------------------------
            // 攻撃リーダーの声カットのコンストラクタ.
            //-------------------------------------------
            public AllOutAttackLeaderSpeechShot(
                bool isMyLeaders, string leaderName, bool isLeaderDead, EvtaRel.Duel.DuelType duelType)
            {
                VoiceHelper.VoiceType speechType = isLeaderDead ? VoiceHelper.VoiceType.ALL_OUT_ATTACK_FINISH : VoiceHelper.VoiceType.ALL_OUT_ATTACK_ANNOUNCE;
                AllOutAttackLeaderSpeech speech = new AllOutAttackLeaderSpeech(leaderName, isMyLeaders, speechType, duelType);

                // This local shadows the shot's duration field and only sets the bubble's display
                // time. For example, a 0.5 second speech gives 0.2 plus 1.2, that is 1.4.
                float duration = 0.2f;
                if (speech.HasSpeech())
                {
                    duration += Mathf.Max(1.2f, speech.SpeechDuration);
                }

                var normalSpeech = new LeaderNormalSpeech
                {
                    LeaderName = leaderName,
                    SpeechType = isLeaderDead ? SpeechType.FOCUS_DEAD_ALL_OUT_ATTACK : SpeechType.FOCUS_ALL_OUT_ATTACK,
                    Duration = duration,
                    BubbleType = SpeechBubbleType.Talk,
                    SpeechTarget = isMyLeaders ? SpeechTarget.SELF : SpeechTarget.OPPONENT,
                    SpeechIndex = speech.SoundIndex,
                };
                messages.Add(this.duration, normalSpeech);

                // Only this fixed 0.3 extends the shot, so the next step can start while the
                // bubble is still showing.
                this.duration += 0.3f;
            }
        }
    }
}
