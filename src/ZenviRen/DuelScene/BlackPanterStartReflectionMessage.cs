using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 블랙팬서 : StartReflection
    /// 반사 상태 체크 해서 해당하는 이펙트를 켜줌
    /// </summary>
    public class BlackPanterStartReflectionMessage : TriggerPresentationMessageBase
    {
    }
}
