using EvtaRel;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// The main module's messages that the duel modules send it.
	/// </summary>
	public partial class DuelSceneMainModule
	{
		public class UpdateAfterUseCardMessage : Presentation.PresentationMessageBase
		{
			public PlayerNo PlayerNo;
		}
	}
}
