/*
 * Drives the in-duel objective board. It is a partial Module that, once registered, collects the
 * board's title, description and sub-objective Text children. It then reacts to presentation
 * messages by toggling panels, writing localized text and setting StateSelector_V3 states. Several
 * handlers also copy their message onto the scene parameter for certain duel types. Each
 * SetObjectiveControllerMessage is remembered by type so that a language change can translate and
 * send it again. Title and description strings are cached in fields because later messages choose
 * the board layout from them, so the order in which Mission and StageNumber messages arrive
 * decides which layout appears.
 */
using ZenviRen;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI.StateSelector;
using static ZenviRen.DuelScene.BattlefieldModule;

namespace ZenviRen
{
    public partial class ObjectiveController : Module
    {
        [Injection]
        DuelSceneMainModule duelSceneModule;

        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard")]
        StateSelector_V3 selector;

        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard/Corner_TL/InfoGroup")]
        LayoutGroup layoutGroup;

        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard/Corner_TL/InfoGroup")]
        ContentSizeFitter fitter;

        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard/Corner_TL/InfoGroup/SpecialOps/TitleBar/DifficultyGroup")]
        StateSelector_V3 difficultySelector;

        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard/Corner_TL/InfoGroup/Challenge/Content/TextTitle")]
        private Text challengeWinText = null;
        /// <summary>
        /// Filled in OnRegistered with every Text under the board named TextStageName; SetTitleText
        /// writes the same title into each of them.
        /// </summary>
        private List<Text> titleTextList = new List<Text>();

        private List<Text> descriptionTextList = new List<Text>();

        /// <summary>
        /// Sub-objective Text components, paired with results by list index; each entry is expected
        /// to also carry a StateSelector_V3 that SetSubObjectiveStatus drives.
        /// </summary>
        private List<Text> subObjectiveTextList = new List<Text>();

        /// <summary>
        /// Latest SetObjectiveControllerMessage for each type, a newer message replacing the older
        /// one; OnChangeLanguage translates and sends these again.
        /// </summary>
        private Dictionary<ObjectiveControllerType, SetObjectiveControllerMessage> lastSetObjectiveMsg = new Dictionary<ObjectiveControllerType, SetObjectiveControllerMessage>();

        [SceneObject("Front Layers/Front UI Layer/DangerDetectionBoard/Area/TextDescription")]
        private Text briefText;

        /// <summary>
        /// Copies of the last strings passed to SetTitleText and SetDescriptionText; layout choices
        /// test these instead of reading the Text components back.
        /// </summary>
        private string titleText;
        private string descriptionText;
        /// <summary>
        /// Built by the ShowMissionMessage handler and stays null until that message arrives.
        /// </summary>
        private string waitingMissionText;

        DuelType duelType;

        /// <summary>
        /// The duel type given here is read only in OnRegistered, to decide whether the Challenge
        /// panel gets filled.
        /// </summary>
        public ObjectiveController( DuelType type )
        {
            this.duelType = type;
        }
        public override void OnRegistered()
        {
            // FindAll keeps every match, so any number of same-named Text objects under the board
            // receive the same string.
            this.titleTextList = selector.transform.FindChilds<Text>().FindAll( _ => _.name == "TextStageName" );
            this.descriptionTextList = selector.transform.FindChilds<Text>().FindAll( _ => _.name == "TextDescription" );
            this.subObjectiveTextList = specialOps.GetComponentsInChildren<Text>().ToList();

            // Starting blank makes the cached title and description empty strings rather than null
            // before any message tests them.
            this.SetTitleText( string.Empty );
            this.SetDescriptionText( string.Empty );

            switch (duelType)
            {
                case DuelType.Challenge:
                    this.InitChallenge();
                    break;
            }

            // The board stays hidden until a show message or a turn message turns it on.
            selector.SetActive(false);
        }

        /// <summary>
        /// 정보 표시창을 초기화 하는 함수.
        /// </summary>
        public void Clear()
        {
            // Only the visible state is reset; lastSetObjectiveMsg is kept, so a later language
            // change still sends the older messages again.
            this.SetTitleText(string.Empty);
            this.SetDescriptionText(string.Empty);
            this.turnInfo.SetActive(false);
            this.myTurn.SetActive(false);
            this.opponentTurn.SetActive(false);

            this.selector.SetActive(false);
        }

        /// <summary>
        /// 정보 표시창을 보이지 않도록 숨기는 함수.
        /// </summary>
        public void HideObjectives()
        {
            this.selector.SetActive( false );
        }

        /// <summary>
        /// 정보 표시창을 보이게 해주는 함수.
        /// </summary>
        public void ShowObjectives()
        {
            this.selector.SetActive( true );
        }

        [Handler]
        void OnHandle(SetWaveProgressMessage msg)
        {
            // For special missions the latest wave progress is stored on the scene parameter; a
            // parameter of any other type is skipped by the pattern match.
            if (duelSceneModule.Duel.DuelType == DuelType.SpecialMission)
            {
                if (duelSceneModule.DuelSceneParameter is SpecialMissionDuelSceneParameter param)
                {
                    param.SetWaveProgressMessage = msg;
                }
            }

            // A non-empty turn string reveals a hidden board once; the danger board comes with it
            // only when a briefing text has already been written.
            if(!msg.Turn.IsNullOrEmpty() && this.selector.gameObject.activeSelf == false)
            {
                this.selector.SetActive(true);
                this.selector.Set("Show");

                if (!this.briefText.text.IsNullOrEmpty())
                {
                    this.dangerDetectionBoard.SetActive(true);
                }
            }

            // A null or empty turn formats as empty and clears the description; otherwise the
            // description becomes the waiting text from the last ShowMissionMessage.
            this.turnText.SetStringFormatArgs(!msg.Turn.IsNullOrEmpty() ? msg.Turn : string.Empty);
            this.turnText.ApplyTranslate();
            this.SetDescriptionText(!msg.Turn.IsNullOrEmpty() ? waitingMissionText : string.Empty);
        }

        [Handler]
        void OnHandle(ShowMissionMessage msg)
        {
            if (duelSceneModule.Duel.DuelType == DuelType.SpecialMission)
            {
                if (duelSceneModule.DuelSceneParameter is SpecialMissionDuelSceneParameter param)
                {
                    param.ShowMissionMessage = msg;
                }
            }

            // Example: StageNumberText "2" and MissionText "Survive" give "2 / Survive", which
            // appears only when a later wave progress message carries a turn.
            this.waitingMissionText = msg.StageNumberText + " / " + msg.MissionText;
        }

        [Handler]
        void OnHandle(ShowCharactersMessage msg)
        {
            this.selector.SetActive(true);
            this.selector.Set("Show");

            // As in the wave progress handler, the danger board reappears only when a briefing was
            // written earlier.
            if (!this.briefText.text.IsNullOrEmpty())
            {
                this.dangerDetectionBoard.SetActive(true);
            }
        }

        [Handler]
        void OnHandle(HideCharactersExceptMessage msg)
        {
            // Hides both boards together; ShowFinalBlowMessage does the same.
            this.selector.SetActive(false);
            this.dangerDetectionBoard.SetActive(false);
        }

        [Handler]
        void OnHandle(BriefingMissionInfoMessage msg)
        {
            // A start message shows the danger board with the translated briefing; otherwise it
            // hides the board but keeps the old text, which the show handlers later test for
            // emptiness.
            if (msg.IsStart)
            {
                this.dangerDetectionBoard.SetActive(true);

                this.briefText.CheckDefaultFont().text = LocalizationDataRepository.TranslateText( msg.BriefingKey );
            }
            else
            {
                this.dangerDetectionBoard.SetActive(false);
            }

            if (duelSceneModule.Duel.DuelType == DuelType.SpecialMission)
            {
                if (duelSceneModule.DuelSceneParameter is SpecialMissionDuelSceneParameter param)
                {
                    param.BriefingMessage = msg;
                }
            }
        }

        [Handler]
        void OnHandle(ShowFinalBlowMessage msg)
        {
            this.selector.SetActive(false);
            this.dangerDetectionBoard.SetActive(false);
        }

        public class SetSubObjectiveStatusMessage : PresentationMessageBase
        {
            public SubObjectiveResult[] Results;
        }

        [Handler]
        IEnumerator OnHandle(SetObjectiveControllerMessage msg)
        {
            // Recorded before anything else so the language handler can resend it, even when the
            // switch below does nothing for this type.
            this.lastSetObjectiveMsg[msg.Type] = msg;
            // A null Text becomes empty, so the description and brief texts are never set to null.
            var obj_text = msg.Text ?? string.Empty;
            if (this.duelSceneModule.Duel.DuelType == DuelType.SpecialMission ||
                this.duelSceneModule.Duel.DuelType == DuelType.CampaignStage ||
                this.duelSceneModule.Duel.DuelType == DuelType.OriginalStory ||
                this.duelSceneModule.Duel.DuelType == DuelType.Trial ||
                this.duelSceneModule.Duel.DuelType == DuelType.Infinity)
            {
                // Only these duel types keep a copy on the scene parameter; the null-conditional
                // skips the call when no parameter exists.
                this.duelSceneModule.DuelSceneParameter?.AddObjectiveControllerMessage(msg);
            }
            switch (msg.Type)
            {
                case ObjectiveControllerType.Turn:
                    {
                        // The DisableTurnHud flag wins over IsShow and hides the board and all
                        // turn toggles.
                        if (this.duelSceneModule.Duel.HasFlag(DuelFlag.DisableTurnHud))
                        {
                            this.selector.SetActive(false);
                            this.turnInfo.SetActive(false);
                            this.myTurn.SetActive(false);
                            this.opponentTurn.SetActive(false);
                        }
                        else
                        {
                            this.selector.SetActive(msg.IsShow);
                            this.turnInfo.SetActive(msg.IsShow);
                            // The turn number is read from the duel itself, not from the message.
                            this.turnText.SetStringFormatArgs(this.duelSceneModule.Duel.Turn);
                            this.turnText.ApplyTranslate();
                            // If TurnSide matches neither player number, the two turn toggles and
                            // the selector state stay as they were.
                            if (this.duelSceneModule.Duel.TurnSide == this.duelSceneModule.MyPlayerNo)
                            {
                                this.myTurn.SetActive(true);
                                this.opponentTurn.SetActive(false);
                                this.selector.Set("MyTurn");
                            }
                            else if (this.duelSceneModule.Duel.TurnSide == this.duelSceneModule.OpponentPlayerNo)
                            {
                                this.myTurn.SetActive(false);
                                this.opponentTurn.SetActive(true);
                                this.selector.Set("OpponentTurn");
                            }
                        }
                        // This log treats every side that is not the local player as the opponent,
                        // unlike the branches above.
                        UnityEngine.Debug.Log("ObjectiveControllerType.Turn: " +
                                              (duelSceneModule.Duel.TurnSide != this.duelSceneModule.MyPlayerNo ? "OpponentTurn" : "MyTurn"));
                        break;
                    }
                case ObjectiveControllerType.Mission:
                    this.selector.SetActive( msg.IsShow );

                    this.SetDescriptionText( obj_text );

                    // Switches to the title-and-description layout only when a title was already
                    // set, so a StageNumber message must come first for this layout.
                    if (msg.IsShow && !this.titleText.IsNullOrEmpty())
                    {
                        this.selector.Set( "TitleAndDesc" );
                    }
                    UnityEngine.Debug.Log( "ObjectiveControllerType.Mission -------------------" + msg.IsShow );
                    break;
                case ObjectiveControllerType.Brief:
                    {
                        // IsShow controls only the danger board, and the text is replaced whether
                        // it is shown or hidden.
                        this.dangerDetectionBoard.SetActive(msg.IsShow);

                        this.briefText.CheckDefaultFont().text = obj_text;

                        UnityEngine.Debug.Log("ObjectiveControllerType.Brief -------------------");
                        break;
                    }
                case ObjectiveControllerType.StageNumber:
                    UnityEngine.Debug.Log("ObjectiveControllerType.StageNumber -------------------" + msg.IsShow);
                    if (msg.IsShow)
                    {
                        // Example: a CampaignStage duel with Text "5" gives the translated name of
                        // the key Text/DuelTypeName/CampaignStage followed by "5", or "STAGE 5"
                        // when that key translates to empty.
                        var translateKey = string.Format("Text/DuelTypeName/{0}", this.duelSceneModule.Duel.DuelType.ToString());
                        var duelTypeName = LocalizationDataRepository.TranslateText(translateKey);
                        if (duelTypeName.IsNullOrEmpty())
                            duelTypeName = "STAGE";
                        this.SetTitleText( string.Format( "{0} {1}", duelTypeName, msg.Text ) );
                        switch (this.duelSceneModule.Duel.DuelType)
                        {
                            case DuelType.SpecialMission:
                                {
                                    this.selector.Set( "SpecialOps" );

                                    // The difficulty value's name is used directly as the state
                                    // name of the difficulty selector.
                                    var difficulty = SpecialMissionDataManager.GetStageDifficultyByID(duelSceneModule.Duel.StageID);
                                    this.difficultySelector.Set(difficulty.ToString());

                                    // A direct cast, so for a SpecialMission duel the scene
                                    // parameter must be a SpecialMissionDuelSceneParameter or an
                                    // InvalidCastException is thrown; the OriginalStory branch
                                    // casts the same way.
                                    var paramSpecMission = (SpecialMissionDuelSceneParameter)duelSceneModule.DuelSceneParameter;
                                    this.SetupSubObjectives(paramSpecMission.SubObjectives);
                                    break;
                                }
                            case DuelType.OriginalStory:
                                {
                                    // Here the title becomes the bare message text, replacing the
                                    // prefixed title set above.
                                    this.SetTitleText(msg.Text);
                                    this.selector.Set( !this.descriptionText.IsNullOrEmpty() ? "TitleAndDesc" : "TitleOnly" );

                                    var paramEventMode = (EventModeDuelSceneParameter)duelSceneModule.DuelSceneParameter;
                                    this.SetupSubObjectives(paramEventMode.SubObjectives);
                                    break;
                                }
                            case DuelType.CampaignStage:
                                {
                                    // The layout depends on whether a Mission message already set
                                    // a description.
                                    this.selector.Set(!this.descriptionText.IsNullOrEmpty() ? "TitleAndDesc" : "TitleOnly");
                                    break;
                                }
                            default:
                                {
                                    this.selector.Set("TitleOnly");
                                    break;
                                }
                        }
                    }
                    break;
            }

            // Turning the layout group and size fitter off, then back on after display and one
            // more frame, makes them lay out again with the new texts.
            this.layoutGroup.enabled = false;
            this.fitter.enabled = false;
            yield return WaitFor.OnDisplaying();
            yield return null;       // 다음 프레임을 기다린다.
            // Unity's overloaded null check is true for destroyed components, so nothing is
            // re-enabled if the board was destroyed during the wait.
            if (this.layoutGroup != null && this.fitter != null)
            {
                this.layoutGroup.enabled = true;
                this.fitter.enabled = true;
            }
        }

        /// <summary>
        /// 타이틀 텍스트를 설정해주는 함수.
        /// </summary>
        private void SetTitleText(string title)
        {
            this.titleText = title;
            foreach (var text in this.titleTextList)
            {
                text.CheckDefaultFont().text = title;
            }
        }

        /// <summary>
        /// 설명 텍스트를 설정해주는 함수.
        /// </summary>
        private void SetDescriptionText(string desc)
        {
            this.descriptionText = desc;
            foreach (var text in this.descriptionTextList)
            {
                text.CheckDefaultFont().text = desc;
            }
        }

        /// <summary>
        /// 챌린지 모드 정보를 초기화해주는 함수
        /// </summary>
        private void InitChallenge()
        {
            this.selector.Set("Challenge");
            var winPrizeKey = "Text/DuelResultScene/Root/Canvas/ResultUI/Window/Rewards_Arena/InfoGroup/OtherInfoGroup/TodaysRecordText/396E82D9";
            var myLeaderhpKey = "Text/ArenaPreparationScene/Root/PopupCanvas/NotchSupport/AreaPenaltyPopup/Frame/StatGroup/PlayerLeaderHpGroup/Text_PlayerLeaderHpTitle/9A74DA1C";
            var opponentCardKey = "Text/ArenaPreparationScene/Root/PopupCanvas/NotchSupport/AreaPenaltyPopup/Frame/StatGroup/OpponentDefaultCardGroup/Text_OpponentDefaultCardTitle/51119A97";
            var opponentCharacterKey = "Text/ArenaPreparationScene/Root/PopupCanvas/NotchSupport/AreaPenaltyPopup/Frame/StatGroup/OpponentCharacterStatGroup/Text_OpponentCharacterStatTitle/3DBBE739";
            var winRateKey = "Text/ArenaPreparationScene/Root/Canvas/NotchSupport/ArenaPreparationUI/DeckLayer/DeckContainer/MyRankGroup_V2/Text_MyRank/Text_RankNumber/ObliqueLine/Text_TierTitle/ObliqueLine/Text_RankRate/Text_WinRate/989F0267";

            // The win count, tier and penalty values for this panel all come from the
            // ChallengeModule.
            var challengeModule = GameSystem.FindModule<ChallengeModule>();

            var challengeStringFormat = LocalizationDataRepository.TranslateText("Text/DuelTypeName/Challenge") ?? "Challenge";
            // Defaults to the first tier entry and needs at least one, or First throws; the
            // player's own tier replaces it only when it is non-empty and present in the
            // repository.
            var tierData = AdvancedArenaDataRepository.GetAllTierData().First(); // 제일 낮은 티어 가져옴.
            if (!challengeModule.MyTier.IsNullOrEmpty() && AdvancedArenaDataRepository.ContainsTierData(challengeModule.MyTier))
            {
                tierData = AdvancedArenaDataRepository.GetTierData(challengeModule.MyTier);
            }

            this.SetTitleText(challengeStringFormat + " " + tierData.DisplayName);

            int winCount = challengeModule.GetWinCount();
            // Defaults to the last penalty entry; a penalty entry keyed by the exact win count
            // replaces it.
            var arenaPenaltyData = AdvancedArenaDataRepository.GetAllPenaltyData().Last(); // 제일 높은 단계
            if (AdvancedArenaDataRepository.ContainsPenaltyData(winCount))
            {
                arenaPenaltyData = AdvancedArenaDataRepository.GetPenaltyData(winCount);
            }

            // The win-rate string is used as a format string with the win count as its only
            // argument.
            this.challengeWinText.CheckDefaultFont().text = $"{LocalizationDataRepository.TranslateText(winPrizeKey)} {string.Format(LocalizationDataRepository.TranslateText(winRateKey), winCount)}";

            var stringBuilder = new StringBuilder();

            // Leader HP is stored as a percentage with 100 as baseline: 80 gives -20 and 120 gives
            // +20.
            int myLeaderHp = arenaPenaltyData.MyLeaderHp - 100;
            int opponentATKHP = arenaPenaltyData.OpponentATKHP;
            int defaultValue = 1;
            CommonConstants.TryGetValue("InitialResourceDefault", out defaultValue);
            // Example: OpponentResource 2 with an InitialResourceDefault constant of 3 shows 5.
            int players = arenaPenaltyData.OpponentResource + defaultValue;

            // A value of zero or below takes the first branch and is printed negated after a minus
            // sign, so -20 prints "-20%".
            stringBuilder.AppendLine($"{LocalizationDataRepository.TranslateText(myLeaderhpKey)} {(myLeaderHp <= 0 ? $"<color=#cc2000>-{-myLeaderHp}%</color>" : $"<color=#0030ff>+{myLeaderHp}%</color>")}");
            stringBuilder.AppendLine($"{LocalizationDataRepository.TranslateText(opponentCardKey)} {players}");
            // This line tests strictly below zero, so zero takes the plus branch; Append instead
            // of AppendLine leaves no trailing newline.
            stringBuilder.Append($"{LocalizationDataRepository.TranslateText(opponentCharacterKey)} {(opponentATKHP < 0 ? $"<color=#cc2000>-{-opponentATKHP}%</color>" : $"<color=#0030ff>+{opponentATKHP}%</color>")}");
            this.SetDescriptionText(stringBuilder.ToString());

        }

        /// <summary>
        /// subObjective들의 결과값에 따라 색을 입혀준다.
        /// </summary>
        [Handler]
        void OnHandle(SetSubObjectiveStatusMessage msg)
        {
            // Texts and results are paired by index: with 4 texts and 2 results, the first 2 are
            // shown and coloured, the last 2 hidden, and any extra results ignored.
            var cnt = Math.Min(this.subObjectiveTextList.Count, msg.Results.Length);
            for (int i = 0; i < cnt; i++)
            {
                this.subObjectiveTextList[i].SetActive(true);

                this.SetSubObjectiveStatus(this.subObjectiveTextList[i].GetComponent<StateSelector_V3>(),
                    msg.Results[i]);
            }

            for (var i = cnt; i < this.subObjectiveTextList.Count; i++)
            {
                this.subObjectiveTextList[i].SetActive(false);
            }
        }

        /// <summary>
        /// DuelSceneParameter(InstanceData)의 subobjectives목록에 따라 표시해준다.
        /// </summary>
        private void SetupSubObjectives(SubObjectiveBase[] subObjectives)
        {
            // An empty array returns at once and leaves all sub-objective texts as they were.
            if (subObjectives.Length == 0) return;

            var cnt = Math.Min(this.subObjectiveTextList.Count, subObjectives.Length);
            for (int i = 0; i < cnt; i++)
            {
                this.SetSubObjectiveStatus(this.subObjectiveTextList[i].GetComponent<StateSelector_V3>(),
                                            subObjectives[i].Result);

                // Each text comes from the repository entry for that sub-objective's ID, and its
                // state from the sub-objective's current result.
                var data = SubObjectiveDataRepository.Get(subObjectives[i].SubObjectiveID);
                var text = this.subObjectiveTextList[i].GetComponent<Text>();
                text.CheckDefaultFont().text = data.GetText();
            }

            // Texts beyond the sub-objective count are hidden.
            for (var i = cnt; i < this.subObjectiveTextList.Count; i++)
            {
                this.subObjectiveTextList[i].SetActive(false);
            }
        }

        /// <summary>
        /// subObjective의 결과값에 따라 Normal/fail/success에서 적절한 값을 선택하는 함수.
        /// </summary>
        private void SetSubObjectiveStatus(StateSelector_V3 selector, SubObjectiveResult result)
        {
            // Any result other than Success or Failure, including unset values, maps to Normal.
            if (result == SubObjectiveResult.Success)
            {
                selector.Set("Success");
            }
            else if (result == SubObjectiveResult.Failure)
            {
                selector.Set("Fail");
            }
            else
            {
                selector.Set("Normal");
            }
        }

        [Handler]
        void OnChangeLanguage(ChangeLanguageMessage changeLang)
        {
            // Messages are resent in enum declaration order, not in the order they first arrived.
            if (this.lastSetObjectiveMsg != null)
            {
                //perform a sequential reset in order to recover translation texts
                foreach (ObjectiveControllerType type in Enum.GetValues(typeof(ObjectiveControllerType)))
                {
                    if (lastSetObjectiveMsg.ContainsKey(type))
                    {
                        SetObjectiveControllerMessage message = this.lastSetObjectiveMsg[type];
                        // The stored message is changed in place: its Text is replaced by a fresh
                        // translation of its TextKey.
                        message.Text = LocalizationDataRepository.TranslateText(message.TextKey);
                        // Dispatching sends the updated message again so its handlers redraw with
                        // the new language.
                        message.Dispatch();
                    }
                }
            }
        }
    }
}
