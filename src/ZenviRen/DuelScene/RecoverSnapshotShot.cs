/*
 * Rebuilds the duel presentation from snapshot results, for example after a reconnect. Both
 * leaders' HP is always set first. A networked duel that has neither started nor ended gets a
 * restart message. Any other duel has its hands, characters, cosmic cubes, turn and phase rebuilt
 * through appended child shots. An ended duel then also plays the final blow and the result
 * screen, and a fixed padding closes the shot.
 */
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using EvtaRel.Snapshot;

using Melvezo;

using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class RecoverSnapshotShot : PresentationShotBase
	{
		public RecoverSnapshotShot(Duel duel, PlayerSnapshotResult myPlayerSnapshotResult, PlayerSnapshotResult opponentPlayerSnapshotResult, BattlefieldSnapshotResult battlefieldSnapshotResult, DuelValueSnapshotResult duelValueSnapshotResult)
		{
			AddPlayerHPMessage(myPlayerSnapshotResult);
			AddPlayerHPMessage(opponentPlayerSnapshotResult);
                                                                   
			// All three conditions must hold for the restart path; otherwise the full board
			// rebuild runs.
			if (duel.DuelType.IsNetworked() && !duel.HasFlag(DuelFlag.DuelStarted) && !duel.IsDuelEnd)
			{
				messages.Add(duration, new RestartDuelMessage());
			}
			else
			{
				// Appended shots run in call order, so hands come before the battlefield and the
				// turn comes before the phase.
				Append(new AddMyCardShot(myPlayerSnapshotResult.hand.GetCardList(), myPlayerSnapshotResult.libraryCount));
				Append(new AddEnemyCardShot(opponentPlayerSnapshotResult.hand.GetCardList(), opponentPlayerSnapshotResult.libraryCount, false));

				var mySideResult = battlefieldSnapshotResult.mySideResult;
				var opponentSideResult = battlefieldSnapshotResult.opponentSideResult;

				AddBattlefieldMessage(duel, mySideResult);
				AddBattlefieldMessage(duel, opponentSideResult);

				var cosmicCubSlots = battlefieldSnapshotResult.cosmicCubSlots;
				AddCosmicCubeConditionMessage(cosmicCubSlots);

				Append(new SetTurnShot(duelValueSnapshotResult.turn, duel.HasFlag(DuelFlag.DisableTurnAnnouncement)));
				Append(CreatePhaseShot(duel, duelValueSnapshotResult.turnSide, duelValueSnapshotResult.phase));
				// The turn timer is restarted only for PvP duels currently in the main phase.
				if (duel.DuelType.IsPvp() && duel.Phase == Phase.MainPhase)
				{
					messages.Add(duration, new RestartTurnTimerMessage());
				}
			}

			// This block runs after either branch above, so an ended duel shows its result even
			// when the board was rebuilt.
			if (duel.IsDuelEnd)
			{
				new FinalBlowQuery() { Player = duel.Winner }.Query(null);

				var finalBlowDuration = PresentationDataRepository.Data.AllOutAttack.FinalBlowDuration;
				messages.Add(duration, new ShowFinalBlowMessage() { Player = duel.Winner, IsSpeech = false });
				// The result message is placed after the final blow duration, so the result
				// appears once the blow has finished.
				duration += finalBlowDuration;

				messages.Add(duration,
				             new ShowDuelResultMessage
				                 {
				                     Result = duel.Winner == duel.MyPlayerNo
				                                  ? PVPResult.Win
				                                  : PVPResult.Lose
				                 });
			}

			duration += 2.5f; //리커버 시간 넉넉하게 지급.
		}

		void AddPlayerHPMessage(PlayerSnapshotResult result)
		{
			messages.Add(duration, new SetLeaderHpMessage { Player = result.playerNo, Hp = result.playerHP, Damage = result.damage });
		}

		/// <summary>
		/// Recreates every stored cube immediately in the dropped state, using the slot's stored
		/// value.
		/// </summary>
		void AddCosmicCubeConditionMessage(EnumDictionary<SlotEnum, int> slots)
		{
			foreach (var slot in slots)
				Append(new DropCosmicCubeShot(slot.Key, DropCosmicCube.CubeState.Dropped, slot.Value, createImmediately: true));
		}

		/// <summary>
		/// Each character on the side is recreated through UpdateCharacterShot, with its slot as
		/// the key.
		/// </summary>
		void AddBattlefieldMessage(Duel duel, BattlefieldSideSnapshotResult sideResult)
		{
			foreach (var characterKeyValuesPair in sideResult.characters)
			{
				Append(new UpdateCharacterShot(duel, characterKeyValuesPair.Key, characterKeyValuesPair.Value));
			}
		}

		/// <summary>
		/// Picks a phase shot for the snapshot phase. EveryTurnTrigger and Main use a zero-delay
		/// shot. Draw passes whether the turn owner is the local player. Any other phase falls back
		/// to the generic SetPhaseShot.
		/// </summary>
		static IPresentationShot CreatePhaseShot(Duel duel, PlayerNo playerNo, Phase phase)
		{
			switch (phase)
			{
				case Phase.EveryTurnTriggerPhase:
					return new SetEveryTurnTrigerPhaseShot(playerNo, 0.0f);
				case Phase.MainPhase:
					return new SetMainPhaseShot(playerNo, 0.0f);
					case Phase.DrawPhase:
					return new SetDrawPhaseShot(playerNo, duel.MyPlayerNo == playerNo);
				default: 
					return new SetPhaseShot(playerNo, phase, 0.0f);
			}
		}
	}
}
