using EvtaRel.Data;

namespace EvtaRel.Duel
{
    /// <summary>
    /// Takes up a duel the server holds, from its serialized form.
    /// </summary>
    public static class ResumeDuel
    {
        /// <summary>
        /// A slot machine duel is read as one (it carries card wheels); any other as a Duel.
        /// </summary>
        public static Duel DeserializeServerDuel(string serializedDuel, ICardFactory cardFactory, TriggerTable triggerTable,
            SynergyTable synergyTable, CardLevelEnhanceTable cardEnhanceTable, TurnByCosmicFragmentTable turnByCosmicFragmentTable)
        {
            var json = Newtonsoft.Json.Linq.JObject.Parse(serializedDuel);
            if (json["CardWheels"] != null)
            {
                return Duel.Deserialize<SlotMachineDuel>(serializedDuel, cardFactory, triggerTable, synergyTable, cardEnhanceTable, turnByCosmicFragmentTable);
            }
            return Duel.Deserialize<Duel>(serializedDuel, cardFactory, triggerTable, synergyTable, cardEnhanceTable, turnByCosmicFragmentTable);
        }
    }
}
