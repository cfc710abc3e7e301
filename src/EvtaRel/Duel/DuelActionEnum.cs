/*
 * UseCardEnum has two card kinds; WaveOrder's value 0, and so its default, is None.
 */
using EvtaRel.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel {
    public enum UseCardEnum {
        CharacterCard,
        ActionCard
    }

    public enum WaveOrder {
        None,
        First,
        Last,
    }
}
