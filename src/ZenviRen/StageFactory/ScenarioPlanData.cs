/*
 * Wave plan that carries instruction lists read from JSON and copies them into a Scenario when
 * SetPlan is called; each list item is deserialized through TypeHandlingConverter<Instruction>.
 */
using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Duel.Scenario;
using Melvezo;
using IxmeZa;
using EvtaRel.Duel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZenviRen.StageFactory
{
    public class ScenarioPlanData : WavePlanData
    {
        [JsonProperty(ItemConverterType = typeof(TypeHandlingConverter<Instruction>))]
        public List<Instruction> Instructions { get; set; }
        [JsonProperty(ItemConverterType = typeof(TypeHandlingConverter<Instruction>))]
        public List<Instruction> BeforeStartDuelInstructions { get; set; }

        /// <summary>
        /// waveTurn and waveNumber are ignored; instructions are added in list order, the main ones
        /// through Add and the pre-duel ones through AddBeforeStartDuel.
        /// </summary>
        public override void SetPlan(Scenario scenario, int waveTurn, EvtaRel.Duel.Wave.Number waveNumber)
        {
            if (!IsEmpty())
            {
                if (Instructions != null)
                {
                    foreach (var instI in Instructions)
                    {
                        scenario.Add(instI);
                    }
                }

                if (BeforeStartDuelInstructions != null)
                {
                    foreach (var instU in BeforeStartDuelInstructions)
                    {
                        scenario.AddBeforeStartDuel(instU);
                    }
                }
            }
        }

        /// <summary>
        /// True only when both lists are null; empty lists count as not empty, though they add
        /// nothing.
        /// </summary>
        public bool IsEmpty()
        {
            return Instructions == null && BeforeStartDuelInstructions == null;
        }
    }
}
