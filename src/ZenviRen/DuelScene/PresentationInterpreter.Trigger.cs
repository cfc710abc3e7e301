/*
 * Turns a trigger execution into presentation shots through the TriggerShotFactory module, when
 * one is registered.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public partial class PresentationInterpreter
    {
        partial void CreateTriggerShots(TriggerExecution triggerExecution, Duel duel, List<PresentationShotBase> shots, ref bool handled)
        {
            var triggerShotFactory = GameSystem.FindModule<TriggerShotFactory>();
            if (triggerShotFactory == null)
            {
                // Without the factory, shots and handled stay as the caller passed them.
                return;
            }

            shots.AddRange(triggerShotFactory.CreateShot(triggerExecution, duel));
            // This is set even when the factory returned no shots.
            handled = true;
        }
    }
}
