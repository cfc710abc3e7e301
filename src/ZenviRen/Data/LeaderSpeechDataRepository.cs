/*
 * Loads from bundled encoded JSON at construction: the voice option table, the speech availability
 * templates and the per-leader speech entries. It keeps the speech entries in the language the
 * localization repository currently targets. Each read of LeaderSpeechData compares the cached
 * language with that target; if they differ, it translates every entry again before returning
 * them.
 */
using System.Collections.Generic;
using ZenviRen.Localization;

namespace ZenviRen.Data
{
    public class LeaderSpeechDataRepository
    {
        private Dictionary<string, LeaderSpeechData> leaderSpeechData;

        /// <summary>
        /// Language the entries were last translated into; the LeaderSpeechData getter compares it
        /// with the repository's target.
        /// </summary>
        private Language currentLanguage;

        public LeaderSpeechDataRepository()
        {
            StageOptionData = IxmeZa.BundleResources
                .LoadEncodedJson<Dictionary<string, StageOptionData>>("Data/VoiceOptionData");
            SpeechAvailabilityTemplates = IxmeZa.BundleResources
                .LoadEncodedJson<Dictionary<string, SpeechAvailabilityData>>("Data/VoiceAvailabilityTemplates");

            currentLanguage = DB.LocalizationDataRepository.TargetLanguage;
            // The ?? fallback gives an empty dictionary when nothing loads, so SetLanguage's loop
            // and callers never iterate null.
            LeaderSpeechData = IxmeZa.BundleResources
                .LoadEncodedJson<Dictionary<string, LeaderSpeechData>>("Data/LeaderSpeechData")
                ?? new Dictionary<string, LeaderSpeechData>();
            SetLanguage();
        }

        public Dictionary<string, StageOptionData> StageOptionData { get; private set; }
        public Dictionary<string, SpeechAvailabilityData> SpeechAvailabilityTemplates { get; private set; }

        public Dictionary<string, LeaderSpeechData> LeaderSpeechData
        {
            get
            {
                // currentLanguage is updated before SetLanguage runs. SetLanguage reads this same
                // getter, so the check then passes and does not re-enter.
                if (currentLanguage != DB.LocalizationDataRepository.TargetLanguage)
                {
                    currentLanguage = DB.LocalizationDataRepository.TargetLanguage;
                    SetLanguage();
                }

                return leaderSpeechData;
            }
            private set { leaderSpeechData = value; }
        }

        private void SetLanguage()
        {
            // Iterating through the property runs the language check, which already matches at
            // this point in both the constructor and the getter.
            foreach (var pair in LeaderSpeechData)
            {
                pair.Value.SetLanguage(currentLanguage);
            }
        }
    }
}
