/*
 * Posts one cube-drop message with the slot, cube state, shard count and an immediate-creation
 * flag; it adds no duration.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Presentation;
	using EvtaRel;
	using static EvtaRel.Duel.Execution.DropCosmicCube;

	public class DropCosmicCubeShot : PresentationShotBase
	{
		public DropCosmicCubeShot(SlotEnum slotEnum, CubeState state, int sardCount, bool createImmediately = false)
		{
			this.messages.Add(this.duration, new DropCosmicCubeMessage
			{
				SlotEnum = slotEnum,
				State = state,
				ShardCount = sardCount,
				CreateImmediately = createImmediately,
			});
		}
	}
}
