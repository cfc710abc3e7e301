using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 실드 발동 프레젠테이션
    /// </summary>
    public class CleaShieldShotMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// ConditionID stays 0 unless the builder sets it.
        /// </summary>
        public int ConditionID;
    }
}
