namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 열화의 불꽃 발동 모션, 이펙트 출력(캐릭터 특정 액션)  
    /// </summary>
    public class FlamesOfTheFaltineTriggerMessage_Remake : TriggerPresentationMessageBase
    {

    }
}
