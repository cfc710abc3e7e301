namespace ZenviRen.DuelScene
{
    /// <summary>
    /// ConditionPresentationDuration is a plain float and stays 0 unless the builder sets it.
    /// </summary>
    public class ShowPortalTriggerMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// 조건자 프리젠테이션을 제어하기 위함
        /// 조건체크시에 조건자 프리젠테이션을 무한 출력시킴
        /// 프레젠테이션 인버탈을 제어해서 조건자만 이펙트이벤트시점을 0.1초대로 인버탈 짧아지게해뒀음
        /// 같은 턴의 이벤트가 아닐경우 트리거 프레젠테이션에 1턴 동안 출력
        /// </summary>
        public float ConditionPresentationDuration;
    }
}
