namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 보스
    /// 트리거 카드
    /// 체력 감소시킬때(힐도) 데미지폰트(힐 폰트), 히트 이펙트
    /// </summary>
    public class CarnageDrainHpsTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
