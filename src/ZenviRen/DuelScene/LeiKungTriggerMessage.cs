using ZenviRen.Presentation;
using Silvervine.LivedataContainer.Entities.Relational;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// No extra fields; the type selects the handling.
    /// </summary>
    public class LeiKungTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
