using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 영구 혼란
    /// 프록시마 트리거 카드
    /// </summary>
    public class ProximaTriggerMessage : TriggerPresentationMessageBase
    {   
    }
}
