using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 타겟 슬롯 이펙트 노출(독 Prefab)
    /// 트리거 카드 체력감소(독 데미지 폰트)
    /// 보스 체력감소(독 데미지 폰트)
    /// </summary>
    public class ScorpionPoisonTriggerMessage : TriggerPresentationMessageBase
    {

    }
}
