/*
 * Runs infinity mode as a chain of stages inside one duel scene. StartDuel shows the stage number,
 * runs the scenario's pre-start instructions and shows a wave ribbon before the usual start
 * action. Finish reports the stage; after a win, TryStartNextStage either ends the run or starts
 * the next stage id, carrying the player's hand, library, deck, used zone, life and resources into
 * a freshly built duel. That new duel starts from a one-item queue that both the reward popup
 * callback and a delayed StartCall message try to drain, so whichever comes first starts it.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.UI.Modal;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Melvezo;
using ZenviRen.Presentation;
using IxmeZa;
using Newtonsoft.Json;
using UnityEngine;
using Newtonsoft.Json.Linq;
using ZenviRen.Protocol;
using Hand = EvtaRel.Duel.Hand;
using Library = EvtaRel.Duel.Library;
using UsedZone = EvtaRel.Duel.UsedZone;

namespace ZenviRen
{
    class InfinityDuelModule : ScenarioDuelModule
    {
        /// <summary>
        /// Message that carries the pending stage-start queue to this module's handler after a
        /// delay.
        /// </summary>
        public class StartCall : MessageBase
        {
            public Queue<Action> StartQueue { get; private set; }

            public StartCall(Queue<Action> queue)
            {
                this.StartQueue = queue;
            }
        }

        
        public override void StartDuel()
        {
            DuelSceneMainModule mainModule = GameSystem.FindModule<DuelSceneMainModule>();
            DuelSceneParameter duelSceneParameter = mainModule.DuelSceneParameter;

            InfinityStageData stageData = null;
            InfinityDuelSceneParameter infinitySceneParameter = duelSceneParameter as InfinityDuelSceneParameter;
            if (infinitySceneParameter != null)
            {
                stageData = infinitySceneParameter.StageData;

                // Stage data can be null, so both the objective label and the ribbon below are
                // skipped without it.
                if (stageData != null) //null check due to push notification!
                {
                    var action = new DuelActionSetObjectiveControllerScript(Duel.MyPlayerNo, ObjectiveControllerType.StageNumber,
                        string.Format("{0:D2}", stageData.Number), true);
                    AddDuelAction(action);
                }
            }

            if (Scenario != null)
            {
                foreach (var inst in Scenario.beforeStartDuelInsctruction)
                {
                    ProcessInstruction(inst);
                }
            }

            // Ribbon 메세지 생성
            if (stageData != null) //picked up an error due to push notification
            {
                string ribbonMessage = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Ribbon/InfinityWave");
                ribbonMessage = string.Format(ribbonMessage, stageData.Number);

                AddDuelAction(new AddExecutionScript(Duel.MyPlayerNo, 
                                                     new ShowRibbonMessageScript(ribbonMessage)));
            }

            AddStartDuelAction();
        }

        public override void Finish(PVPResult clientResult, Action success, Action failed)
        {
            Melvezo.Trace.Info("StageEnd");

            if (clientResult == PVPResult.Win || clientResult == PVPResult.Lose)
            {
                var duelRecord = this.Duel.CreateFinishRecord();
                // Infinity stages report with all three stars false; only a successful report
                // leads on to TryStartNextStage, which receives success as its finish callback.
                StoryModule.GetInstance().Finish(Duel.DuelType, StageDifficulty.Normal, Duel.StageID, duelRecord, new List<bool>() { false, false, false }, () =>
                {
                    this.TryStartNextStage(clientResult, success);
                }, () =>
                {
                    failed();
                    Trace.Error("StoryModule.FinishStory() is Failed");
                });
            }
            else
            {
                var duelRecord = this.Duel.CreateFinishRecord();
                StoryModule.GetInstance().Cancel(Duel.DuelType, StageDifficulty.Normal, duelRecord, success, () =>
                {
                    failed();
                    Trace.Error("StoryModule.CancelStory() is Failed");
                });
            }
        }

        private void TryStartNextStage(PVPResult clientResult, Action finish)
        {
            // A loss ends the run at once through finish.
            if (clientResult != PVPResult.Win)
            {
                finish();
                return;
            }

            var currentStageId = this.Duel.StageID;
            // Stages use consecutive ids, so after stage 5 the lookup asks for stage 6; a missing
            // entry ends the run.
            var nextStageId = currentStageId + 1;
            var nextData = ZenviRen.Data.DB.InfinityModeDataRepository.GetStageData(nextStageId);

            // 다음 스테이지에 대한 정보가 있는가
            if (nextData == null)
            {
                finish();
                return;
            }

            // 다운로드가 완료되지 않은 패치가 필요한 지점인가
            var query = new UnlockMessage.IsAvailableProgressQuery(nextStageId.ToString(), false);
            var result = query.Query();
            // The dialogue plays only when the query itself succeeded and reported the stage as
            // unavailable; a failed query falls through to the remaining checks.
            if (result && !query.IsAvailable)
            {
                PlayIntermissionDialogue(nextStageId.ToString(), finish);
                return;
            }

            // 마지막 스테이지가 끝났는가
            if (ZenviRen.Data.DB.InfinityModeDataRepository.IsLastStage(currentStageId))
            {
                finish();
                return;
            }

            // 다음 스테이지 시작
            StoryModule.GetInstance().Start(Duel.DuelType, StageDifficulty.Normal, nextStageId, DeckModule.GetInstance().CurrentDeckIndex, () =>
            {
                ObjectiveController objective = GameSystem.FindModule<ObjectiveController>();
                // Objectives from the finished stage are cleared before the next stage is built.
                objective.Clear();

                DuelSceneMainModule mainModule = GameSystem.FindModule<DuelSceneMainModule>();
                var currentData = ZenviRen.Data.DB.InfinityModeDataRepository.GetStageData(currentStageId);
                // The HUD is hidden using the finished stage's data; the second argument depends
                // on whether that stage's opponent life was exactly 99999.
                mainModule.HideHUD(true, currentData.OpponentLife == 99999);

                // 다음 판에 배틀필드가 변경되었다면, HUD와 Background를 다른 배틀필드로 바꿔주어야 한다.
                if (currentData.BattlefieldImage != nextData.BattlefieldImage)
                {
                    // When the battlefield image changes, the battlefield is hidden and the
                    // background overlay runs first, and the stage starts from the overlay's
                    // completion callback; when the image is unchanged, the stage starts at once.
                    mainModule.HideBattlefield(true);
                    mainModule.Background.ControlOverlay(1f, 1.5f, true, 0f, () =>
                    {
                        StartNextStage(nextData);
                    });
                }
                else
                {
                    StartNextStage(nextData);
                }

            }, () =>
            {
                // On failure an error is logged and the duel ends through finish.
                Trace.Error("StoryModule.StartStory() is Failed");
                finish();
            });
        }

        private void StartNextStage(InfinityStageData nextData)
        {
            int currentStageId = Duel.StageID;
            // The player's zones, life and resources are read from the current duel before the new
            // duel replaces it, then passed into the factory so the run carries them over.
            Hand hand = Duel.UserPlayer.GetHand();
            Library library = Duel.UserPlayer.GetLibrary();
            Deck deck = Duel.UserPlayer.GetDeck();
            UsedZone usedZone = Duel.UserPlayer.GetUsedZone();
            int playerMaxHp = Duel.UserPlayer.MaxHp;
            int playerHp = Duel.UserPlayer.HP;
            int playerResourceCount = Duel.UserPlayer.ResourceCount;

            Queue<Action> queue = new Queue<Action>();
            queue.Enqueue(() =>
            {
                var factoryData = DuelFactory.CreateInfinityDuel(nextData, true, playerMaxHp, playerHp, 0);
                DuelFactory.InitDuel(factoryData.DuelParameter, factoryData.DuelSceneParameter, hand, library, deck, usedZone, playerResourceCount);
                DuelFactory.StartDuel();
            });

            // 보상 팝업을 띄우면서 StartCall메시지도 보냄.
            ModalModule.OpenInfinityRewardPopup msg = new ModalModule.OpenInfinityRewardPopup();
            msg.StageId = currentStageId;
            msg.Callback = ()=>
            {
                if (queue.Count > 0)
                {
                    Action action = queue.Dequeue();
                    action();
                }
            };
            msg.Dispatch();

            // The three-second StartCall is a second path to the same queued start, so the stage
            // begins even if the popup callback has not fired; because both paths dequeue, only
            // one of them runs the start.
            new StartCall(queue).DelayedDispatch(3.0f);

        }

        [Handler]
        private void OnHandle(StartCall msg)
        {
            // An empty queue means the start has already run from the popup callback, so nothing
            // runs twice.
            if (msg.StartQueue != null && msg.StartQueue.Count > 0)
            {
                Action action = msg.StartQueue.Dequeue();
                action();
            }
        }

        private void PlayIntermissionDialogue(string stageId, Action finish)
        {
            string json = BundleResources.LoadEncodedText("Data/Scenario/Stage/Dialogue_InfinityIntermissions");
            // Intermission dialogues are keyed by the stage id as a string; a stage without an
            // entry logs a warning and finishes at once.
            Dictionary<string, string> dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
            if (!dict.ContainsKey(stageId))
            {
                Debug.LogWarning("Dialogue_InfinityIntermissions에 " + stageId + " Dialogue가 존재하지 않습니다.");
                finish();
                return;
            }

            string contents = dict[stageId];

            PlayCutsceneMessage msg = new PlayCutsceneMessage();
            msg.Type = CutsceneType.BattlefieldDialogue;
            msg.JsonString = contents;
            // The run ends through finish only after the cutscene completes.
            msg.OnComplete = ()=>
            {
                finish();
            };

            msg.Dispatch();

        }
    }
}
