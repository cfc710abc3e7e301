/*
 * Drives the ranking queue's cancel, wait and confirm steps, sending each one to either the
 * ranking arena RPC service or the ranking PVP service. The choice is made again on every call,
 * from whether the last season's tier (read through the injected ranking manager) is the last
 * tier. The base class receives the rank standby state and the ranking PVP duel type. Registering
 * the module pushes a history entry whose back action starts the cancel flow.
 */
namespace ZenviRen
{
	using EvtaRel.Duel;

	using Melvezo;

	using SELRINOR.Network;

	using System;

	using ZenviRen.Protocol;
	using static ZenviRen.Data.DB;
	using ZenviRen.UI;

	using UnityEngine;

	using IxmeZa;

	using SilvervineServerEngine;

	internal class RankPVPQueueModule : QueueModuleBase
	{
		[Melvezo.Injection]
		private RankingManagerModule rankManagerModule;

		public RankPVPQueueModule()
			: base(MVStateModule.State.RankStandby, EvtaRel.Duel.DuelType.RankingPVP)
		{
			
		}

		public override void OnRegistered()
		{
			new UIHistoryModule.PushHistory()
			{
				Name = "Rank",
				NameKey = "Text/UIHistory/UIHistoryData/Name/Rank",
				OnBack = this.SwitchToCancelState
			}.Dispatch();
		}

		protected override void ProcessCancel(Action successCallback, Action<LogicError> failCallback)
		{
			// < 캔슬 시도할 때
			UnityEngine.Debug.Log("RankPVP Process Cancel");
			// Cancel is the only step whose outcome reaches the caller: success and failure are
			// passed on to the given callbacks from whichever service was picked.
			if (PVPTierDataRepository.IsLastTier(rankManagerModule.GetLastSeasonData()))
			{
				// <마지막 티어인 경우, Arena 호출하기
				RPCModule rpcModule = GameSystem.FindModule<RPCModule>();
				rpcModule.RankingArena.CancelAsync(
					(result) =>
					{
						UnityEngine.Debug.Log("RankPVP Cancel");
						successCallback.Invoke();
					},
					(result) =>
					{
						failCallback.Invoke(result);
					}
				);
			}
			else
			{
				RPCModule rpcModule = GameSystem.FindModule<RPCModule>();
				rpcModule.RankingPVP.CancelAsync(
					(result) =>
					{
						UnityEngine.Debug.Log("RankPVP Cancel");
						successCallback.Invoke();
					},
					(result) =>
					{
						failCallback.Invoke(result);
					}
				);
			}


		}

		protected override void ProcessWait(int deckIndex)
		{
			UnityEngine.Debug.Log("RankPVP Process Wait");

			// The chosen deck index is sent to the server; a failure is only written to the error
			// trace, and nothing else is told about it.
			if (PVPTierDataRepository.IsLastTier(rankManagerModule.GetLastSeasonData()))
			{
				var rpcModule = GameSystem.FindModule<RPCModule>();
				rpcModule.RankingArena.WaitAsync(deckIndex,
					(result) =>
					{
					},
					(result) =>
					{
						Melvezo.Trace.Error($"WaitAsync is Failed:{result.msg}");
					}
				);
			}
			else
			{
				var rpcModule = GameSystem.FindModule<RPCModule>();
				rpcModule.RankingPVP.WaitAsync(deckIndex,
					(result) =>
					{
					},
					(result) =>
					{
						Melvezo.Trace.Error($"WaitAsync is Failed:{result.msg}");
					}
				);
			}

		}

		protected override void ProcessConfirm()
		{
			UnityEngine.Debug.Log("RankPVP Process Confirm");
			RPCModule rpcModule = GameSystem.FindModule<RPCModule>();
			// Unlike the other steps, the RPC module is looked up once before branching; in both
			// branches a failure is only traced.
			if (PVPTierDataRepository.IsLastTier(rankManagerModule.GetLastSeasonData()))
			{
				rpcModule.RankingArena.ConfirmAsync(
								(result) =>
								{
								},
								(result) =>
								{
									Melvezo.Trace.Error($"ConfirmAsync is Failed:{result.msg}");
								}
							);
			}
			else
			{
				rpcModule.RankingPVP.ConfirmAsync(
					(result) =>
					{

					},
					(result) =>
					{
						Melvezo.Trace.Error($"ConfirmAsync is Failed:{result.msg}");
					}
				);
			}
		}
	}
}
