namespace ZenviRen.Presentation
{
	/// <summary>	
	/// 예약카드 중 중앙으로 튕겨져 나오게 표시하는 노이즈 연출.
	/// </summary>
    public class ShowLokiNoiseToCenterMesage : PresentationMessageBase { }
    /// <summary>
    /// The show and hide messages carry no data. They differ only by type.
    /// </summary>
    public class HideLokiNoiseToCenterMesage : PresentationMessageBase { }
}
