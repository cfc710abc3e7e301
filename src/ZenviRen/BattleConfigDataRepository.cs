/*
 * Loads every battle configuration once, at construction, keyed by the strings that
 * BattleConfigFactory builds from duel types.
 */
using System.Collections.Generic;
using EvtaRel.Data;
using IxmeZa;
using Newtonsoft.Json;

namespace ZenviRen
{
    public class BattleConfigDataRepository
    {

        private readonly string BattleConfigDataPath = "Data/BattleConfig";

        public readonly Dictionary<string, BattleConfigData> BattleConfigData = new Dictionary<string, BattleConfigData>();

        public BattleConfigDataRepository()
        {
            {
                var json = BundleResources.LoadEncodedText(BattleConfigDataPath);
                // This replaces the empty dictionary from the field initializer; a readonly field
                // can still be assigned inside the constructor.
                BattleConfigData = JsonConvert.DeserializeObject<Dictionary<string, BattleConfigData>>(json);
            }
        }
    }
}
