using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Fits a spawned effect to the graphics settings: the effect gets an EffectPolisherProcessor,
    /// which thins its particles when it is enabled and again when the settings change.
    /// </summary>
    public static class EffectPolisher
    {
        public static void Process(ref GameObject effectObject)
        {
            if (effectObject == null)
                return;

            effectObject.GetOrAddComponent<EffectPolisherProcessor>();
        }
    }
}
