/*
 * Runs a duel against an AI opponent through server calls, while the inherited
 * player-versus-player flow handles the duel itself. Starting a duel first picks a sample deck,
 * and the base start runs only once the server confirms. Finishing reports to the server and calls
 * the given callbacks. Each processed batch of executions is followed by a completion message.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Protocol;
using ZenviRen.Data;
using EvtaRel;
using ZenviRen.DuelScene;
using EvtaRel.Duel.Execution;
using SELRINOR.Network;
using IxmeZa;

namespace ZenviRen
{
	//-------------------------------------------------------
	// サーバーで完結するPveモジュール【デバック用】
	//-------------------------------------------------------
	class ServerPveModule : PvpModule
	{
		#region 初期化
		public ServerPveModule()
		{
		}
		#endregion

		//-------------------------------------------------------
		// 初期化
		//-------------------------------------------------------
		public override void StartDuel()
		{
			// deckModuleから現在のデッキインデックス取得
			DeckModule deckModule = Melvezo.GameSystem.FindModule<DeckModule>();
			int deckIndex = deckModule.CurrentDeckIndex;
			
			// A current deck index of 0 selects SampleDeckName2, and any other index selects
			// SampleDeckName1.
			string initialDeckName = deckIndex != 0 ? InitialDeckDataRepository.SampleDeckName1 : InitialDeckDataRepository.SampleDeckName2;
			string deck = DB.InitialDeckDataRepository.GetString(initialDeckName);

			RPCModule rpcModule = Melvezo.GameSystem.FindModule<RPCModule>();
			// base.StartDuel runs only inside the success callback; on failure the error is only
			// logged, so the duel does not start.
			rpcModule.AIDuel.StartAsync(deckModule.CurrentDeckIndex,
				EnumImpl<LeaderName>.FromRawValue(Duel.OpponentPlayer.Leader.Name),
				deck,
				delegate(AIDuel_Start.Ret result) {
					//デュエル開始
					base.StartDuel();
				},
                delegate(LogicError result) {
                    Melvezo.Trace.Error("FinishAsync is Failed:" + result.msg);
                });
		}

		//-------------------------------------------------------
		// 結果送信
		//-------------------------------------------------------
		public override void Finish(PVPResult clientResult, System.Action success, System.Action failed)
		{
			RPCModule rpcModule = Melvezo.GameSystem.FindModule<RPCModule>();
			// success or failed is called from the server reply callbacks, not before FinishAsync
			// returns.
			rpcModule.AIDuel.FinishAsync(
                delegate(AIDuel_Finish.Ret result) {
                    success();
                }, 
			    delegate(LogicError result) {
                    Melvezo.Trace.Error("FinishAsync is Failed:" + result.msg);
				    failed();
                });
			
		}
		
		//-------------------------------------------------------
		// エクストラ演出が挿入される
		//-------------------------------------------------------
		protected override void ProcessExecution(List<DuelExecutionItem> executions)
		{
			// The completion message is dispatched only after the base processing of the whole
			// batch has returned.
			base.ProcessExecution(executions);

			new OnNewExecuitionDone().Dispatch();
		}

	}

}
