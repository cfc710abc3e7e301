/*
 * Moves a character between slots over CharacterSwapDuration and can add a battle log line for the
 * move.
 */
namespace ZenviRen.DuelScene
{
	using static ZenviRen.Data.DB;
	using ZenviRen.Presentation;
	using EvtaRel;
	using EvtaRel.Duel;
	using EvtaRel.Duel.Execution;

	public abstract class MoveCharacterShotBase : PresentationShotBase
	{
		protected MoveCharacterShotBase() { }
		
		/// <summary>
		/// Looks the card up by ID in the duel and posts the formatted move log at the current
		/// time, without advancing it.
		/// </summary>
		public void CreateBattleLogMessage(Duel duel, int cardID, int getResourceCount)
		{
			CardDesc cardDesc = duel.FindCardDesc(cardID);
			string message = BattleLogFactory.Move(cardDesc.Name, getResourceCount);
			this.messages.Add(this.duration, new ShowBattleLog(message));
		}
	}

	public class MoveCharacterShot : MoveCharacterShotBase
	{
		public MoveCharacterShot(Duel duel, int cardID, SlotEnum startSlotEnum, SlotEnum targetSlotEnum, bool isMessaging, int getResourceCount)
		{
			this.messages.Add(this.duration, new MoveCharacterMessage {CardID = cardID, StartSlotEnum = startSlotEnum, TargetSlotEnum = targetSlotEnum});
			this.duration += PresentationDataRepository.Data.Character.CharacterSwapDuration;

			// When logging is wanted, the log is stamped after the swap duration, so it appears
			// once the move ends.
			if (!isMessaging)
				return;

			this.CreateBattleLogMessage(duel, cardID, getResourceCount);
		}
	}
}
