namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 실드 유지 조건 만들어주는 <br/>
    /// 실드 상태가 돌입되었을때 프레젠테이션 - 애니메이션, E 파티클 출력(IsAlwaysUsed)
    /// </summary>
    public class DoctorStrangeShieldStartTriggerMessage : TriggerPresentationMessageBase
    { }
}
