namespace ZenviRen.Presentation
{
    /// <summary>
	/// 스파이크 상세의 표시
	/// </summary>
	public class ShowSpikeBreakdownMessage     : PresentationMessageBase { }
	
	/// <summary>
	/// 스파이크 상세의 숨김
	/// </summary>
	public class HideSpikeBreakdownMessage     : PresentationMessageBase { }


	/// <summary>
	/// 스파이크 상세가 출력될 뻔한 전장에 연출
	/// </summary>
	public class GetSpikeAndShowBattleFieldMessage : PresentationMessageBase { }
}
