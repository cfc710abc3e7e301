namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 블랙비트리거메세지와 동일 (Execution Execute -> 체력 0)
    /// </summary>
    public class EbonyMawSlienceTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
