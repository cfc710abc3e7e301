namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 하오생 발동 - 상태이상 아이콘 노출   
    /// </summary>
    public class SupressiveFireTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
