/*
 * Runs the first-play tutorial as a fixed sequence of steps, stored in PlayerPrefs under
 * "TutorialProgress" so a restart resumes where it left off. Registering the module sets the
 * static tutorial flag, may jump ahead when the SkipTutorial config is on, reloads campaign
 * progress and calls TutorialStep. TutorialStep dispatches the comics scene, worldmap or duel for
 * the stored step. Progress then moves forward only through the handlers: TutorialProceed,
 * duel-start and duel-end messages bump the stored step, and some of them re-run TutorialStep. The
 * SAW_COMICS_P2 and REGISTRATED steps call FinishTutorial, which stores FINISHED and unregisters
 * the module; the all-skip path also grants two starter decks and sets story progress.
 */
using System.Linq;

using Melvezo;

using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.DuelScene;
using EvtaRel;
using ZenviRen.AssetBundle;
using static ZenviRen.Data.DB;
using SELRINOR.Network;
using System.IO;
using EvtaRel.Data;
using ZenviRen.Unlock;
using ZenviRen.Data;
using ZenviRen.UI.Modal;

namespace ZenviRen
{
    /// <summary>
    /// 첫 참가부터 전장 입성까지 튜토리얼 진행에 대해 담당
    /// </summary>
    public class JoinBattleLineModule : Module
    {
        /// <summary>
        /// Base for the tutorial stage IDs: minus 2 (100000) is the comics duel stage, minus 1
        /// (100001) the first campaign stage, and 100002 itself the stage duelled at REGISTRATED.
        /// </summary>
        public readonly static int TUTORIAL_CAMPAIGN_ID = 100002;
        public readonly static int TUTORIAL_AI_PRACTICE_ID = 900000;

        /// <summary>
        /// Dispatching this message advances the stored step by one and runs TutorialStep for the
        /// new step.
        /// </summary>
        public class TutorialProceed : MessageBase { }
        /// <summary>
        /// Declaration order matters: every handler advances with progress++, so a step's successor
        /// is simply the next member, and the stored int is the member's position.
        /// </summary>
        public enum TutorialProgress
        {
            STARTED,
            SAW_COMICS,
            CLEAR_COMICS_STAGE,
            SAW_COMICS_P2,
            CLEAR_FIRST_STAGE,
            REGISTRATED,
            FINISHED,
        }

        /// <summary>
        /// Static so that IsTutorial can be read without a module instance; isAllSkipTutorial is
        /// per instance, set only when the skip dialog is confirmed, and is not persisted.
        /// </summary>
        private static bool isTutorial = false;
        private bool isAllSkipTutorial = false;

        public JoinBattleLineModule()
        {
        }

        //튜토리얼 진행이거나 튜토리얼 전투 여부
        public static bool IsTutorial
        {
            // Returns false whenever no JoinBattleLineModule is registered, whatever the static
            // flag holds.
            get
            {
                var jblModule = GameSystem.FindModule<JoinBattleLineModule>();
                if (jblModule == null)
                    return false;

                return isTutorial;
            }
            private set
            {
                isTutorial = value;
            }
        }

        private TutorialProgress progress
        {
            // A missing key reads as STARTED; every write saves immediately, so the step survives
            // a crash or quit.
            get
            {
                return (TutorialProgress)PlayerPrefs.GetInt("TutorialProgress", (int)TutorialProgress.STARTED);
            }
            set
            {
                PlayerPrefs.SetInt("TutorialProgress", (int)value);
                PlayerPrefs.Save();
            }
        }

        private bool IsSkipFlagOn => GameSystem.IsConfigOn("SkipTutorial");
        public bool IsAllSkipTutorial => isAllSkipTutorial;

        public override void OnRegistered()
        {
            // The SkipTutorial config overwrites any stored step, even FINISHED, with
            // CLEAR_COMICS_STAGE, so the run resumes at the second comics scene.
            IsTutorial = true;

            if (IsSkipFlagOn == true)
                progress = TutorialProgress.CLEAR_COMICS_STAGE;

            Init();
        }

        /// <summary>
        /// Campaign progress is loaded before the step runs, so stage lookups in TutorialStep use
        /// the current data.
        /// </summary>
        private void Init()
        {
            CampaignStageDataManager.LoadProgress();

            TutorialStep();
        }

        public override void OnUnregistering()
        {
            IsTutorial = false;
        }

        //모듈 기준으로 다음 스텝으로 진행. 튜토리얼은 일정하게 맞춰진 순서가 있음.
        private void TutorialStep()
        {
            switch (progress)
            {
                // With SplitCampaignComics01 at 0, the StoryCH1Comics_P1 scene is followed by a
                // duel on stage 100000. Otherwise, CampaignComics01 plays with no follow-up
                // action.
                case TutorialProgress.STARTED:
                    // 인트로 유도
                    string comicsSceneName = "CampaignComics01";

                    // 캠페인시나리오 스위치
                    if (Melvezo.FeatureMatrix.Get("SplitCampaignComics01") == 0)
                    {
                        comicsSceneName = "StoryCH1Comics_P1";
                    }

                    new ReportFunnelMessage
                    {
                        FunnelInfo = "05_IntroComic_Start"
                    }.Dispatch();

                    // A TutorialSkip value of 0 asks the player first; any other value goes
                    // straight to the comics.
                    if ((int)Melvezo.FeatureMatrix.Get("TutorialSkip") == 0)
                    {
                        new ModalModule.OpenDialogueMessage
                        {
                            Description = LocalizationDataRepository.TranslateText("Text/Tutorial/Popup/Comment/AskSkip"),
                            ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Yes"),
                            CancelText = LocalizationDataRepository.TranslateText("Text/Button/No"),
                            OnConfirmAction = () =>
                            {
                                //전부 SKIP
                                progress = TutorialProgress.CLEAR_FIRST_STAGE;
                                // The step has just jumped to CLEAR_FIRST_STAGE, so campaign
                                // progress is reloaded for that state.
                                CampaignStageDataManager.LoadProgress();

                                // Lets a later REGISTRATED step call AllSkipTutorial instead of
                                // starting a duel. The flag is lost if the module is registered
                                // again.
                                isAllSkipTutorial = true;
                                // The worldmap switch (first stage 100001, auto-start 100002)
                                // waits until AssetBundleModule finishes initializing.
                                var chore = Chore.Create(GameSystem.FindModule<AssetBundleModule>().WaitDoneInitialize());
                                chore.OnFinished = ch =>
                                {
                                    new MVStateModule.SwitchToWorldmap()
                                    {
                                        InitialStageID = 100001,
                                        AutoStartStageID = 100002
                                    }.Dispatch();
                                };
                                chore.Execute();
                            },
                            OnCancelAction = () =>
                            {
                                // 캠페인시나리오 스위치
                                if (Melvezo.FeatureMatrix.Get("SplitCampaignComics01") == 0)
                                {
                                    // Declining the skip behaves exactly like the branch where no
                                    // dialog is shown.
                                    new MVStateModule.SwitchToCampaignComics
                                    {
                                        SceneName = comicsSceneName,
                                        ComicsStageID = 100000,
                                        NextAction = () =>
                                        {
                                            // REVIEW: 스토리 진행에 의해서 로드 될 스테이지는 별도의 데이터 매니저에서 관리합니다.
                                            // 따라서 이 부분은 별도의 데이터 추출 함수를 만들어서 ID기반이 아닌 정해진 데이터를 불러오도록 해야합니다.
                                            var data = CampaignStageDataManager.GetStageDataByID(TUTORIAL_CAMPAIGN_ID - 2);
                                            DuelFactory.CreateDuel(data);
                                        }
                                    }.Dispatch();
                                }
                                else
                                {
                                    new MVStateModule.SwitchToCampaignComics
                                    {
                                        SceneName = comicsSceneName,
                                        ComicsStageID = 100000,
                                    }.Dispatch();
                                }
                            }
                        }.Dispatch();
                    }
                    else
                    {
                        // 캠페인시나리오 스위치
                        if (Melvezo.FeatureMatrix.Get("SplitCampaignComics01") == 0)
                        {
                            new MVStateModule.SwitchToCampaignComics
                            {
                                SceneName = comicsSceneName,
                                ComicsStageID = 100000,
                                NextAction = () =>
                                {
                                    // REVIEW: 스토리 진행에 의해서 로드 될 스테이지는 별도의 데이터 매니저에서 관리합니다.
                                    // 따라서 이 부분은 별도의 데이터 추출 함수를 만들어서 ID기반이 아닌 정해진 데이터를 불러오도록 해야합니다.
                                    var data = CampaignStageDataManager.GetStageDataByID(TUTORIAL_CAMPAIGN_ID - 2);
                                    DuelFactory.CreateDuel(data);
                                }
                            }.Dispatch();
                        }
                        else
                        {
                            new MVStateModule.SwitchToCampaignComics
                            {
                                SceneName = comicsSceneName,
                                ComicsStageID = 100000,
                            }.Dispatch();
                        }
                    }
                    break;

                // Nothing to dispatch: the comics duel is already running, and winning it advances
                // the step in WhenDuelEndInTutorial.
                case TutorialProgress.SAW_COMICS:
                    break;

                // Plays the second comics part; once it ends, it reports completion and opens the
                // worldmap auto-starting stage 100001.
                case TutorialProgress.CLEAR_COMICS_STAGE:
                    {
                        string comicsP2SceneName = "StoryCH1Comics_P2";
                        new MVStateModule.SwitchToCampaignComics
                        {
                            SceneName = comicsP2SceneName,
                            ComicsStageID = 100000,
                            NextAction = () =>
                            {
                                new ReportFunnelMessage
                                {
                                    FunnelInfo = "06_IntroComic_Complete"
                                }.Dispatch();

                                new MVStateModule.SwitchToWorldmap()
                                {
                                    InitialStageID = 100000,
                                    AutoStartStageID = 100001,
                                }.Dispatch();
                            },
                        }.Dispatch();

                        // This funnel report is sent right after the scene switch is dispatched,
                        // before the comics' NextAction runs.
                        new ReportFunnelMessage
                        {
                            FunnelInfo = "IntroComic2_Start"
                        }.Dispatch();
                    }
                    break;

                // FinishTutorial runs first: the step becomes FINISHED and the module unregisters.
                // Then the exit is picked: all-skip grants, main menu under the skip config, or a
                // duel on stage 100001.
                case TutorialProgress.SAW_COMICS_P2:
                    FinishTutorial();

                    if (isAllSkipTutorial)
                    {
                        AllSkipTutorial();
                    }
                    else if (IsSkipFlagOn)
                    {
                        new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
                    }
                    else
                    {
                        //SAW_COMICS_P2 STEP(2번째 인트로 마친 후 100001캠페인에서 진행) 진행 도중에 모종의 이유로 게임 종료후에 다시 시작한 경우
                        var data = CampaignStageDataManager.GetStageDataByID(TUTORIAL_CAMPAIGN_ID - 1);
                        DuelFactory.CreateDuel(data);
                    }
                    break;

                // Reached after the SAW_COMICS_P2 duel is won, or on restart after skipping. Opens
                // the worldmap on 100001 and auto-starts 100002.
                case TutorialProgress.CLEAR_FIRST_STAGE:
                    //다시 스테이지 정보 불러오고 스테이지 이동
                    CampaignStageDataManager.LoadProgress();

                    new MVStateModule.SwitchToWorldmap()
                    {
                        InitialStageID = TUTORIAL_CAMPAIGN_ID - 1,
                        AutoStartStageID = TUTORIAL_CAMPAIGN_ID
                    }.Dispatch();
                    break;
                // Same exit logic as SAW_COMICS_P2, except that the duel is on stage 100002.
                case TutorialProgress.REGISTRATED:
                    FinishTutorial();

                    if (isAllSkipTutorial)
                    {
                        AllSkipTutorial();
                    }
                    else if (IsSkipFlagOn)
                    {
                        new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
                    }
                    else
                    {
                        var data = CampaignStageDataManager.GetStageDataByID(TUTORIAL_CAMPAIGN_ID);
                        DuelFactory.CreateDuel(data);
                    }
                    break;

                // No scene is dispatched for a finished tutorial.
                case TutorialProgress.FINISHED:
                    break;
            }
        }

        /// <summary>
        /// Grants the PvP starter decks, marks story progress cleared up to 100009, unlocks
        /// everything, suppresses unlock rewards and popups, and returns to the main menu.
        /// </summary>
        private void AllSkipTutorial()
        {
            //캐쉬
            var deckModule = GameSystem.FindModule<DeckModule>();
            var testingModule = GameSystem.FindModule<TestingModule>();

            var deck1 = DB.InitialDeckDataRepository.Get("PvPDeck01");
            var deck2 = DB.InitialDeckDataRepository.Get("PvPDeck02");

            var cards = deck1.Cards.ToList();
            var cards2 = deck2.Cards.ToList();
            // The leader of the current deck is reused for both granted decks.
            var currentLeader = EnumImpl<LeaderName>.FromRawValue(deckModule.CurrentDeckInfo.LeaderCard);

            // Callbacks chain the work in order: deck 1 cards, deck 1 list, deck 2 cards, then
            // deck 2 list. Each step starts only after the previous one reports completion.
            testingModule.AddSortedCards(cards, 1, () =>
            {
                deckModule.AddDeckList(cards, deck1.Name, currentLeader, () =>
                {
                    testingModule.AddSortedCards(cards2, 1, () =>
                    {
                        deckModule.AddDeckList(cards2, deck2.Name, currentLeader);
                    });
                });
            });

            //튜토리얼 마지막 스테이지까지 Clear 
            testingModule.SetStoryProgress("story", 100009);

            //all unlock
            new TutorialModule.SkipAllCall().Dispatch();

            // 젬보상 안주도록
            var m = GameSystem.FindModule<UnlockController>();

            // UnlockController is removed only when it is registered, so no gem reward is granted
            // for the skipped unlocks.
            if (m != null)
                GameSystem.UnregisterModule(m);

            //스킵했기 때문에 안뜨도록 처리
            PlayerPrefs.SetInt("UnlockSkip", 1);
            PlayerPrefs.Save();

            // Sent right away, without waiting for the deck callbacks above to finish.
            new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
        }

        /// <summary>
        /// Clears the tutorial flag, persists FINISHED, reloads campaign progress and reports
        /// completion, but only for a run that was not skipped. Last, it unregisters itself.
        /// Callers in TutorialStep keep dispatching after this returns.
        /// </summary>
        private void FinishTutorial()
        {
            IsTutorial = false;

            progress = TutorialProgress.FINISHED;

            // 스토리 끝날 때 캠페인 스토리 상태 조회
            var manager = CampaignStageDataManager;
            manager.LoadProgress();

            if (isAllSkipTutorial == false)
            {
                new Melvezo.ToyModule.NXATrackingEvent()
                {               
                    eventName = "Tutorial completion",
                }.Dispatch();
            }

            GameSystem.UnregisterModule(this);
        }

        public static void ChangeTutorialMode_DEBUG()
        {
            // Only flips the static flag; IsTutorial still reads false while the module is not
            // registered.
            IsTutorial = !IsTutorial;
        }

        public int[] GetClearedCampaignStageIDs()
        {
            // Example: any step before CLEAR_FIRST_STAGE yields {100000}; CLEAR_FIRST_STAGE and
            // later yield {100000, 100001}. A stored value outside the enum yields an empty array.
            switch (progress)
            {
                case TutorialProgress.STARTED:
                case TutorialProgress.SAW_COMICS:
                case TutorialProgress.CLEAR_COMICS_STAGE:
                case TutorialProgress.SAW_COMICS_P2:
                    return new int[] { TUTORIAL_CAMPAIGN_ID - 2 };
                case TutorialProgress.CLEAR_FIRST_STAGE:
                case TutorialProgress.REGISTRATED:
                case TutorialProgress.FINISHED:
                    return new int[] { TUTORIAL_CAMPAIGN_ID - 2, TUTORIAL_CAMPAIGN_ID - 1 };
                default:
                    break;
            }
            return new int[] { };
        }

        [Handler]
        private void OnTutorialProceed(JoinBattleLineModule.TutorialProceed msg)
        {
            // No upper bound: incrementing past FINISHED gives a value that matches no case in
            // TutorialStep.
            progress++;
            TutorialStep();
        }

        [Handler(HandlerPriority.Early)]
        private void WhenDuelStartInTutorial(MVStateModule.SwitchToDuel msg)
        {
            // From STARTED, split comics (flag 0) move to SAW_COMICS for the comics duel;
            // otherwise the step jumps to SAW_COMICS_P2. Neither path runs TutorialStep.
            if (progress == TutorialProgress.STARTED)
            {
                // 캠페인시나리오 스위치
                if (Melvezo.FeatureMatrix.Get("SplitCampaignComics01") == 0)
                {
                    progress++;
                }
                else
                {
                    progress = TutorialProgress.SAW_COMICS_P2;
                }
            }

            // Checked separately, so a step that just left STARTED is not advanced twice. Only
            // CLEAR_COMICS_STAGE moves on here, to SAW_COMICS_P2.
            if (progress == TutorialProgress.CLEAR_COMICS_STAGE)
            {
                progress++;
            }
        }

        [Handler(HandlerPriority.Early)]
        private bool WhenDuelEndInTutorial(DuelSceneEndModule.DuelEndMessage msg)
        {
            // 익명 유저의 경우에는 튜토리얼 상태를 따르도록 (제거 기능만)
            if (GameSystem.FindModule<ServerDataModule>().User != null)
                return false;

            if (msg.IsWin)
            {
                // A win during the comics duel moves to CLEAR_COMICS_STAGE, and TutorialStep plays
                // the second comics part.
                if (progress == TutorialProgress.SAW_COMICS)
                {
                    progress++;
                    TutorialStep();

                    return true;
                }

                // A win at SAW_COMICS_P2 moves to CLEAR_FIRST_STAGE, and TutorialStep opens the
                // worldmap.
                if (progress == TutorialProgress.SAW_COMICS_P2)
                {
                    progress++;
                    TutorialStep();

                    return true;
                }
            }

            // Losses and wins at any other step fall through to a plain worldmap switch with no
            // stage IDs set.
            GameSystem.Dispatch(new MVStateModule.SwitchToWorldmap());
            return true;
        }
    }
}
