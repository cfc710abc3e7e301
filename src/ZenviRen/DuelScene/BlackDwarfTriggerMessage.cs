using ZenviRen.Presentation;
using EvtaRel;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 파괴(Execution Execute)
    /// </summary>
    public class BlackDwarfTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
