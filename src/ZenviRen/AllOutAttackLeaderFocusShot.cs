/*
 * Builds the leader focus step of the all-out attack. The parameter class picks the finishing or
 * announcing voice and works out how long the speech lasts. The shot schedules a focus message at
 * its start and a hide-screen message just before its end. Its length is the speech duration plus
 * the caller's tail.
 */
using ZenviRen.Presentation;
using ZenviRen.Cutscene;
using EvtaRel;
using EvtaRel.Duel;
using IxmeZa;
using UnityEngine;
using ZenviRen;
using ZenviRen.Data;

namespace ZenviRen
{ 
    namespace DuelScene
    {
        //-------------------------------------------
        // 全攻撃リーダーフォーカスカット.
        //-------------------------------------------
        public class AllOutAttackLeaderFocusShot : PresentationShotBase
        {
            //-------------------------------------------
            // 全攻撃リーダーフォーカスカットコンストラクタ.
            //-------------------------------------------
            public AllOutAttackLeaderFocusShot(
                bool isMyLeaders, float tailDuration, string leaderName, bool isLeaderDead, DuelType duelType)
            {
                // The leader-dead flag becomes the parameter's isFinishingAttack argument,
                // choosing the finishing voice type over the announcing one.
                AllOutAttackLeaderFocusParameter parameter = new AllOutAttackLeaderFocusParameter(leaderName, isLeaderDead, isMyLeaders, duelType);

                AllOutAttackLeaderFocusMessage focusMessage = new AllOutAttackLeaderFocusMessage();
                focusMessage.Parameter = parameter;
                focusMessage.IsMyLeaders = isMyLeaders;
                this.messages.Add(this.duration, focusMessage);

                // With a 0.8 second speech and a 0.5 tail, the shot lasts 1.2 plus 0.5, that is
                // 1.7, because speech is raised to at least 1.2; with no speech only the tail
                // counts.
                this.duration += parameter.SpeechDuration + tailDuration;

                AllOutAttackHideScreen hideScreenMessage = new AllOutAttackHideScreen();
                hideScreenMessage.IsMyLeaders = isMyLeaders;
                // Placed 0.08 seconds before the shot's end, for example at 1.62 for a 1.7 second
                // shot.
                this.messages.Add(this.duration - 0.08f, hideScreenMessage);
            }
        }

        //-------------------------------------------
        // リーダーフォーカスパラメータクラス.
        //-------------------------------------------
        public class AllOutAttackLeaderFocusParameter
        {
            public float DurationPerLetter = 0.01f;

            //-------------------------------------------
            // リーダーフォーカスパラメータコンストラクタ.
            //-------------------------------------------
            public AllOutAttackLeaderFocusParameter(string leaderName)
            {
                this.LeaderName = leaderName;
                // This overload builds the speech from the name alone, without side, voice type or
                // duel type.
                this.LeaderSpeech = new AllOutAttackLeaderSpeech(leaderName);
            }

            //-----------------------------------
            // 指定パラメータそのものの初期化
            //-----------------------------------
            public AllOutAttackLeaderFocusParameter(string leaderName, bool isFinishingAttack, bool isMyLeaders, DuelType duelType)
            {
                this.LeaderName = leaderName;
                var speechType = isFinishingAttack ? VoiceHelper.VoiceType.ALL_OUT_ATTACK_FINISH : VoiceHelper.VoiceType.ALL_OUT_ATTACK_ANNOUNCE;
                this.LeaderSpeech = new AllOutAttackLeaderSpeech(leaderName, isMyLeaders, speechType, duelType);
            }

            public string LeaderName { get; private set; }
            public AllOutAttackLeaderSpeech LeaderSpeech { get; private set; }
            public float SpeechDuration
            {
                get
                {
                    // The 1.2 second minimum applies only when a speech exists; otherwise the
                    // duration is 0.
                    if (this.LeaderSpeech.HasSpeech())
                    {
                        return Mathf.Max(1.2f, this.LeaderSpeech.SpeechDuration);
                    }

                    return 0;
                }
            }
        }
    }
}
