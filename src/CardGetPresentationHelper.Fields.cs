using ZenviRen.CardGetScene;

public partial class CardGetPresentationHelper
{
	/// <summary>
	/// The presentation made under Root for the card; it tells its end through
	/// PresentationCompleted or PresentationInterrupted.
	/// </summary>
	private CardGetPresentation presentation;
}
