using ZenviRen.CardLevelUpScene;

public partial class CardLevelUpPresentationHelper
{
	/// <summary>
	/// The presentation under Root that this helper set up and plays.
	/// </summary>
	private CardLevelUpPresentation presentation;
}
