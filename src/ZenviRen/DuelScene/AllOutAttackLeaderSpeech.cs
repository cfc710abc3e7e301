/*
 * Holds one leader's voice line for an all-out attack. The full constructor asks the voice helper
 * for a script line and its sound index, and takes the clip length from that index. The name-only
 * constructor loads nothing, so HasSpeech is false, the duration is 0, and SoundIndex stays 0.
 */
using EvtaRel.Duel;
using Melvezo;
using IxmeZa;
using Sirenix.Utilities;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class AllOutAttackLeaderSpeech
    {
        private int soundIndex;
        public float SpeechDuration { get; private set; }
        public string CharacterName { get; private set; }
        public string SpeechContents { get; private set; }

        public VoiceHelper.VoiceType VoiceType { get; private set; }

        public int SoundIndex => soundIndex;

        private bool isMyLeaders;
        private DuelType duelType;

        public AllOutAttackLeaderSpeech(string characterName)
        {
            CharacterName = characterName;
        }

        public AllOutAttackLeaderSpeech(string characterName, bool isMyLeaders, VoiceHelper.VoiceType voiceType, DuelType duelType)
        {
            CharacterName = characterName;
            this.isMyLeaders = isMyLeaders;
            VoiceType = voiceType;
            this.duelType = duelType;

            Initialize();
        }

        private void Initialize()
        {
            // -1 marks "no sound"; if the helper leaves it negative, the duration stays 0 and no
            // clip length is looked up.
            soundIndex = -1;
            SpeechContents = VoiceHelper.GetVoiceScript(CharacterName, isMyLeaders, VoiceType, duelType, ref soundIndex);
            SpeechDuration = soundIndex >= 0 ? VoiceHelper.GetVoiceLength(CharacterName, VoiceType, soundIndex) : 0;
        }

        public bool HasSpeech()
        {
            return StringExtMethod.IsNullOrEmpty(SpeechContents) == false;
        }
    }
}
