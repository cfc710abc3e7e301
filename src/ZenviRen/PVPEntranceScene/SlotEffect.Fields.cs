/*
 * Fields of the slot effect, with its timeline helper found under Front Layers/Fx_Duel_Slot, and
 * of Tier.
 */
namespace ZenviRen.PVPEntranceScene
{
    using UnityEngine;
    using ZenviRen.Presentation;

    public partial class SlotEffect
    {
        GameObject slotLayer;
        [Melvezo.SceneObject("Front Layers/Fx_Duel_Slot")]
        PlayableDirectorHelper directorHelper;
    }

    internal partial class Tier
    {
        GameObject rankPVP;
    }
}
