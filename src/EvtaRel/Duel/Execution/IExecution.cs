/*
 * One executable duel step: Execute acts on a Duel, and AdditionalDelay can be read and set.
 */
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Execution {
    public interface IExecution {
        void Execute(Duel duel);
        float AdditionalDelay { get; set; }
    }
}
