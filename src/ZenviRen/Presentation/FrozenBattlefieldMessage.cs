namespace ZenviRen.Presentation
{
	/// <summary>	
	/// 추가 전장의 연출을 띄우는 메시지
	/// </summary>
	public class ShowFrozenBattlefieldMesage : PresentationMessageBase { }
	/// <summary>
	/// The show and hide messages carry no data. They differ only by type.
	/// </summary>
	public class HideFrozenBattlefieldMesage : PresentationMessageBase { }
}
