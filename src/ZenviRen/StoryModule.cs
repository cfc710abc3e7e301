/*
 * Wraps the story RPC calls for starting, finishing and cancelling stages, using instant tickets,
 * resetting trial and infinity modes, and reading infinity rankings. Each call first turns the
 * duel type and difficulty into the server's story key where needed. Results go to the caller's
 * callbacks, and fail is called before the server message is logged. Start, Finish and Cancel
 * report success at once in the tutorial. The module also caches the player's infinity rank, wave
 * and turn, and holds a one-shot hand-off of sub-quest results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Melvezo;
using EvtaRel;
using EvtaRel.Duel;
using ZenviRen.Protocol;
using ZenviRen.Data;
using SELRINOR.Network;

namespace ZenviRen
{
    internal class StoryModule : Module
    {
        [Injection]
        ServerDataModule serverData;

        #region Infinity Mode

        /// <summary>
        /// Rank, wave and turn stay null until ReadInfinityRanking succeeds. They are reset to null
        /// when the server returns no entry for the player.
        /// </summary>
        public int? InfinityRank { get; set; }

        public int? InfinityWave { get; set; }
        
        public int? InfinityTurn { get; set; }

        #endregion

        /// <summary>
        /// Looks the module up through GameSystem on each call rather than holding a reference.
        /// </summary>
        public static StoryModule GetInstance()
        {
            return GameSystem.FindModule<StoryModule>();
        }
        
        public void Start(DuelType type, StageDifficulty difficulty, int stageId, int deckIndex, Action success, Action fail)
        {
            // In the tutorial no stage is opened on the server, and success runs synchronously,
            // before this method returns.
            if (JoinBattleLineModule.IsTutorial)
            {
                success();
                return;
            }

            var stageType = StoryModeConverter.ConvertStageTypeToString(type, difficulty);
            var rpc = GameSystem.FindModule<RPCModule>();
            rpc.Story.StartAsync(stageType, stageId.ToString(), deckIndex,
            result =>
            {
                success();
            },
            result =>
            {
                fail();
                Trace.Error("Story.StartAsync is Failed:" + result.msg);
            });
        }

        public void Finish(DuelType type, StageDifficulty difficulty, int stageId, DuelFinishRecord duelFinishRecord, List<bool> star, Action success, Action fail)
        {
            if (JoinBattleLineModule.IsTutorial)
            {
                success();
                return;
            }

            var stageType = StoryModeConverter.ConvertStageTypeToString(type, difficulty);
            var rpc = GameSystem.FindModule<RPCModule>();
            rpc.Story.FinishAsync(stageType, stageId.ToString(), duelFinishRecord, star,
            result =>
            {
                success();
            },
            result =>
            {
                fail();
                Trace.Error("Story.FinishAsync is Failed:" + result.msg);
            });
        }

        public void Cancel(DuelType type, StageDifficulty difficulty, DuelFinishRecord duelFinishRecord, Action success, Action fail)
        {
            if (JoinBattleLineModule.IsTutorial)
            {
                success();
                return;
            }

            var stageType = StoryModeConverter.ConvertStageTypeToString(type, difficulty);
            var rpc = GameSystem.FindModule<RPCModule>();
            rpc.Story.CancelAsync(stageType, duelFinishRecord,
            result =>
            {
                success();
            },
            result =>
            {
                fail();
                Trace.Error("Story.CancelAsync is Failed:" + result.msg);
            });
        }
        
        public void UseInstantTicket(DuelType type, StageDifficulty difficulty, int stageId, int count, Action success)
        {
            var stageType = StoryModeConverter.ConvertStageTypeToString(type, difficulty);
            var rpc = GameSystem.FindModule<RPCModule>();
            // There is no failure callback here. On failure only the error is logged and success
            // is never called.
            rpc.Story.UseInstantTicketAsync(stageType, stageId.ToString(), count,
            result =>
            {
                success();
            },
            result =>
            {
                Trace.Error("Story.UseInstantTicketAsync is Failed:" + result.msg);
            });
        }

        public void TutorialClear(Action success)
        {
            var stageType = StoryModeConverter.ConvertStageTypeToString(DuelType.CampaignStage);
            var rpc = GameSystem.FindModule<RPCModule>();
            // The tutorial is recorded by playing stage 100001 (the campaign base plus 1) with a
            // dummy record, deck 0 and no stars. Finish is sent only after Start succeeds, and a
            // failure in either step is only logged.
            DuelFinishRecord finishRecord = DuelFinishRecord.CreateDummy(true);

            rpc.Story.StartAsync(stageType, 100001.ToString(), 0,
                result1 =>
                {
                    rpc.Story.FinishAsync(stageType, 100001.ToString(), finishRecord, new List<bool>() { false, false, false },
                        result2 =>
                        {
                            success();
                        },
                        result2 =>
                        {
                            Trace.Error("Story.TutorialClear is Failed:" + result2.msg);
                        });
                },
                result1 =>
                {
                    Trace.Error("Story.TutorialClear is Failed:" + result1.msg);
                });
        }

        #region Story operation

        /// <summary>
        /// Reads the trial row of the loaded user. User is dereferenced directly, so one must be
        /// present.
        /// </summary>
        public TrialRow GetOperationInfo()
        {
            return serverData.User.Trial.TryRead();
        }

        public void ResetOperation(Action success = null, Action fail = null)
        {
            // Null callbacks become no-ops so the RPC handlers can call them unconditionally.
            success = success ?? (() => { });
            fail = fail ?? (() => { });

            var rpc = GameSystem.FindModule<RPCModule>();
            rpc.Story.ResetTrialAsync(
                result =>
                {
                    success();
                },
                result =>
                {
                    fail();
                    Trace.Error("Story.ResetTrialAsync is Failed:" + result.msg);
                }
            );
        }

        /// <summary>
        /// Sub-quest star results stored by PushSubQuest for a later PopSubQuest, keyed by stage
        /// ID.
        /// </summary>
        private Dictionary<int, List<bool>> lastSubQuest = new Dictionary<int, List<bool>>();

        public void PushSubQuest(int stageID, List<bool> subquest)
        {
            lastSubQuest.AddOrUpdate(stageID, subquest);
        }

        /// <summary>
        /// Reading clears every stored entry, so each push can be popped once. Popping a different
        /// stage returns null and discards the other entries too.
        /// </summary>
        public List<bool> PopSubQuest(int stageID)
        {
            List<bool> subquest;
            lastSubQuest.TryGetValue(stageID, out subquest);
            lastSubQuest.Clear();
            return subquest;
        }

        #endregion

        #region Story Infinity Mode

        public InfinityRow GetInfinityModeInfo()
        {
            return serverData.User.Infinity.TryRead();
        }

        public void ResetInfinityMode(bool isUseTicket, Action success = null, Action fail = null)
        {
            success = success ?? (() => { });
            fail = fail ?? (() => { });

            var rpc = GameSystem.FindModule<RPCModule>();
            // isUseTicket is forwarded to the server. A reset does not clear the cached rank, wave
            // and turn.
            rpc.Story.ResetInfinityAsync(isUseTicket,
                result =>
                {
                    success();
                },
                result =>
                {
                    fail();
                    Trace.Error("Story.ResetInfinityAsync is Failed:" + result.msg);
                }
            );
        }

        public void ReadInfinityRanking(Action<Story_ReadInfinityRanking.Ret> success = null, Action fail = null )
        {
	        success = success ?? (_ => { });
	        fail = fail ?? (() => { });

	        var rpc = GameSystem.FindModule<RPCModule>();
	        rpc.Story.ReadInfinityRankingAsync(
				result =>
		        {
			        // The cached values are refreshed before success runs, so the callback can
			        // read them. floor maps to InfinityWave and totalTurn maps to InfinityTurn.
			        if (result.myInfo != null)
			        {
				        InfinityRank = result.myInfo.rank;
				        InfinityWave = result.myInfo.floor;
				        InfinityTurn = result.myInfo.totalTurn;
			        }
			        else
			        {
				        InfinityRank = null;
				        InfinityWave = null;
				        InfinityTurn = null;
			        }
			        
			        success(result);
		        },
		        result =>
		        {
			        fail();
			        Trace.Error("Story.ReadInfinityRankingAsync is Failed:" + result.msg);
		        }
			);
        }

        public void ReadTopInfinityRanking(int from, Action<Story_ReadTopInfinityRanking.Ret> success = null , Action fail = null )
        {
	        success = success ?? (_ => { });
	        fail = fail ?? (() => { });

	        var rpc = GameSystem.FindModule<RPCModule>();

	        // from is passed to the server unchanged. The result goes straight to success without
	        // touching the cached rank values.
	        rpc.Story.ReadTopInfinityRankingAsync(from,
		        result =>
		        {
			        success(result);
		        },
		        result =>
		        {
			        fail();
			        Trace.Error("Story.ReadTopInfinityRankingAsync is Failed:" + result.msg);
		        }
	        );
        }
        #endregion 
    }
}
