/*
 * Keeps a running duel log. Handlers turn turn changes, battle-line attacks, card swaps and battle
 * text into rich-text lines and store each one in DuelLogList; every handler except RecordDuelLog
 * also clones a text object into the scroll content. A toggle button shows or hides the log
 * window, and card names are resolved through card data and localization before they appear in a
 * line.
 */
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel.Action;
using Melvezo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen
{
    partial class DuelLogModule : Module
    {
        #region Resources

        [SceneObject("DuelLogCanvas/ScrollView/Content")]
        Transform content;

        #endregion
        #region Properties

        public List<DuelLogText> DuelLogList { get; private set; }

        #endregion
        #region Fields

        private readonly string myTurnColor = "#2097EF";
        private readonly string opponentTurnColor = "#FF3600";

        #endregion
        #region Override Functions

        public override void OnRegistered()
        {
            // The list is created here, so the handlers that add to it depend on registration
            // having run first.
            DuelLogList = new List<DuelLogText>();

            SetActiveLogWindow(false);
            toggleDuelLogButton.SetActive(true);
        }

        void SetActiveLogWindow(bool isActive)
        {
            scrollView.SetActive(isActive);
            backButton.SetActive(isActive);
            titleText.SetActive(isActive);
        }

        #endregion
        #region Message

        /// <summary>
        /// 듀얼 로그 메세지
        /// </summary>
        public class RecordDuelLog : MessageBase
        {
            public PlayerNo PlayerNo { get; set; }

            public string LogMessage { get; set; }
        }

        #endregion
        #region Ribbon Handler

        /// <summary>
        /// RecordDuelLog Message를 받을 경우
        /// </summary>
        [Handler]
        void OnHandle(RecordDuelLog message)
        {
            // Unlike the other handlers, this one only stores the entry; no text object is created
            // for it.
            var log = new DuelLogText(message.PlayerNo, message.LogMessage);
            this.DuelLogList.Add(log);
        }

        [Handler]
        void OnHandle(ShowBattleLog msg)
        {
            AddLogText(PlayerNo.Neutral, msg.BattleLogText);
        }

        [Handler]
        void OnHandle(SetTurnSideMessage msg)
        {
            // Own turns get myTurnColor and the opponent's turns get opponentTurnColor, placed in
            // a Unity rich-text color tag; the trailing newline leaves a gap below the line.
            var turnSideColor = msg.IsMyTurn ? myTurnColor : opponentTurnColor;
            var turnSideText = msg.IsMyTurn ? "나의 차례 시작" : "상대방의 차례 시작";

            var logText = $"<color={turnSideColor}>{turnSideText}</color>\n";

            AddLogText(PlayerNo.Neutral, logText);
        }

        [Handler]
        private void OnHandle(RecordBattleLineAttackDuelLogMessage msg)
        {
            var characterNameList = msg.CharacterNameList;
            var characterNameListString = CreateTranslatedNameList(characterNameList);

            // IsMyLeader chooses between wording for damage dealt and damage taken; the count is
            // the number of names in the list, so three attackers put 3 in the line.
            var damageText = msg.IsMyLeader ? $"{msg.Damage}의 피해를 주었다!" : $"{msg.Damage}의 피해를 입었다!";
            var logText = $"{characterNameListString}의 {characterNameList.Count}인 배틀라인 공격! {damageText}";

            AddLogText(msg.PlayerNo, logText);
        }

        [Handler]
        private void OnHandle(RecordDiscardDuelLogMessage msg)
        {
            var characterNameList = msg.CharacterNameList;

            string logText;
            // Drawn card names are shown when the cards are visualized or the swap was the
            // player's own; an unrevealed opponent swap logs only that cards were replaced.
            if (msg.IsVisualized || msg.IsMyLeader)
            {
                var characterListString = CreateTranslatedNameList(characterNameList);

                logText = msg.IsMyLeader ? $"내가 카드를 교체하여 {characterListString} 드로우했다."
                    : $"상대방이 카드를 교체하여 {characterListString} 드로우했다.";
            }
            else
            {
                logText = "상대방이 카드를 교체했다.";
            }
            AddLogText(msg.PlayerNo, logText);
        }

        #endregion
        #region Button Handler

        /// <summary>
        /// 듀얼 로그 시스템 토글 버튼
        /// </summary>
        [Handler("ToggleDuelLog")]
        void OnHandleDuelLogButton(MVUIInputModule.MVUIClick msg)
        {
            // The scroll view's own active flag decides the toggle direction, so the window state
            // is read from the UI rather than kept in a field.
            var isScrollViewActive = scrollView.transform.GetActiveSelf();

            if (isScrollViewActive)
            {
                SetActiveLogWindow(false);
            }
            else
            {
                SetActiveLogWindow(true);

                var scrollRect = scrollView.GetComponent<ScrollRect>();
                // A vertical scrollbar value of 1 is the top, where AddTextComponent places the
                // newest entry, so opening the log shows the latest line first.
                scrollRect.verticalScrollbar.value = 1.0f;
            }
        }
        #endregion

        void AddLogText(PlayerNo playerNo, string text)
        { 
            var logText = new DuelLogText(playerNo, text);
            this.DuelLogList.Add(logText);
            AddTextComponent(logText.LogMessage);
        }

        void AddTextComponent(string text)
        {
            var clone = GameObject.Instantiate(textGameObject, content);
            // Sibling index 0 puts each new line above the earlier ones, so the log reads newest
            // first.
            clone.transform.SetSiblingIndex(0);
            clone.GetComponent<Text>().text = text;
            clone.SetActive(true);
        }

        private static string CreateTranslatedNameList(List<string> nameList)
        {
            // For names A and B, the loop builds "[ A', " and then "[ A', B' ]", where each primed
            // name is the translated form.
            var nameString = "[ ";

            foreach (var name in nameList)
            {
                var translatedName = GetTranslatedName(name);

                if (name == nameList.Last())
                {
                    nameString += $"{translatedName} ]";
                }
                else
                {
                    nameString += $"{translatedName}, ";
                }
            }
            return nameString;
        }

        private static string GetTranslatedName(string cardName)
        {
            var cardData = GetCardData(cardName);

            // The displayed name is the card's currentAliasKey translated by the localization
            // repository, not the raw card name passed in.
            return TranslateText(cardData.currentAliasKey);
        }

        private static CardData GetCardData(string cardName)
        {
            return ZenviRen.Data.DB.CardDataRepository.GetCardData(cardName);
        }

        private static string TranslateText(string key)
        {
            return ZenviRen.Data.DB.LocalizationDataRepository.TranslateText(key);
        }
    }
}
