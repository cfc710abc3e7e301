/*
 * Sets up one side's leader display for the PVP entrance and plays that leader's entrance voice.
 * Initialize must run first: it stores the leader name, ownership flag, sprite and entrance data
 * that SetLeaderImage and PlayLeaderEnterSpeech then read. The voice choice compares the two
 * leaders' original names against the speech data's counterpart entry.
 */
namespace ZenviRen.PVPEntranceScene
{
    using System;
    using EvtaRel;
    using EvtaRel.Duel;
    using UnityEngine;
    using UnityEngine.UI;
    using ZenviRen.AssetBundle;
    using static ZenviRen.Data.DB;
    using ZenviRen.Localization;
    using ZenviRen.Data;
    using Melvezo;
    using IxmeZa;

    public partial class LeaderContainer : MonoBehaviour
    {
        public string LeaderName { get; private set; }

        /// <summary>
        /// isMyLeader picks which of the entrance data's positions and scales is used, own side or
        /// opponent side.
        /// </summary>
        public void Initialize(string userName, string leaderName, bool isMyLeader)
        {
            this.isMine = isMyLeader;
            this.LeaderName = leaderName;
            Card card = CardDataRepository.CreateCard(leaderName);
            // For a player-character leader with a user name, the user name takes the leader-name
            // slot and the name slot is cleared; otherwise the user name goes in the name slot and
            // the leader name is translated from the card's alias key.
            if (LeaderDataRepository.IsPlayerCharacterName(leaderName) && !userName.IsNullOrEmpty())
            {
                FontManager.CheckDefaultFont(NameText).text = string.Empty;
                FontManager.CheckDefaultFont(LeaderNameText).text = userName;
            }
            else
            {
                FontManager.CheckDefaultFont(NameText).text = userName;
                TextTranslatorEx.SetTextTranslator(LeaderNameText, card.CardData.currentAliasKey);
            }

            this.leaderSprite = AssetBundleManager.LoadCardAsset<Sprite>(leaderName, "character");
            this.entranceData = LeaderDataRepository.GetEntranceData(leaderName);

            this.SetLeaderImage();
        }

        private void SetLeaderImage()
        {
            // Both values come from the entrance data loaded in Initialize, so this must not run
            // before it.
            var position = isMine ? this.entranceData.MyPosition : this.entranceData.OpponentPosition;
            var scale = isMine ? this.entranceData.MyScale : this.entranceData.OpponentScale;

            CharacterSet.transform.localPosition = (Vector3)position;
            // Scale is uniform in x and y; z stays 1.
            CharacterSet.transform.localScale = new Vector3(scale, scale, 1);

            foreach (Image image in CharacterSet.GetComponentsInChildren<Image>(true))
            {
                // Only images named exactly "CharacterImage", inactive ones included, get the
                // leader sprite; every other image keeps its own.
                if (image.name != "CharacterImage")
                {
                    continue;
                }

                image.sprite = leaderSprite;
                // Resizes to a fixed height so sprites of any source size show at the same height.
                image.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);
            }
        }

        /// <summary>
        /// Returns -1 when there is no speech data for this leader's original name; otherwise
        /// returns what VoiceHelper.PlayVoice returns.
        /// </summary>
        public float PlayLeaderEnterSpeech(string opponentLeader)
        {
            var originalChar = LeaderDataRepository.GetOriginalLeaderName(this.LeaderName);
            if (!DB.LeaderSpeechDataRepository.LeaderSpeechData.ContainsKey(originalChar))
            {
                return -1.0f;
            }

            string counterpartChar = DB.LeaderSpeechDataRepository.LeaderSpeechData[originalChar].CounterpartLeader;
            // Both names are reduced to original leader names before comparing, so the counterpart
            // match is made on original names, not on the names as given.
            string originalChar2 = LeaderDataRepository.GetOriginalLeaderName(opponentLeader);
            if (!counterpartChar.IsNullOrEmpty() && counterpartChar.Equals(originalChar2))
            {
                // 카운터파트가 있으면 호감도 높은 음성 재생
                return VoiceHelper.PlayVoice(this.LeaderName, VoiceHelper.VoiceType.MatchingScene, VoiceHelper.EnterSpeechParam.HighLove, 0.0f);
            }

            return VoiceHelper.PlayVoice(this.LeaderName, VoiceHelper.VoiceType.MatchingScene, VoiceHelper.EnterSpeechParam.Love, 0.0f);
        }
    }
}
