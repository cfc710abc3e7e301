namespace ZenviRen.Presentation
{
	public partial class LeaderGetPresentationHelper
	{
		/// <summary>
		/// The opening scene, then the closing scene that starts on ChangeToEndSequence.
		/// </summary>
		private LeaderGetStartPresentation startPresentation;
		private LeaderGetEndPresentation endPresentation;
	}
}
