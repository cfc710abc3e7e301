using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 아가모토 토큰소환(몬스터 관점)
    /// </summary>
    public class AgamottoSummonTokenTriggerMessage : TriggerPresentationMessageBase
    {
        
    }
}
