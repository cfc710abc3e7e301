namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 죽은 캐릭터 상태 오브젝트 정상 상태로 되돌림
    /// </summary>
    public class MentalSubjugationChangeAttackHpTriggerMsg : TriggerPresentationMessageBase
    {
    }
}
