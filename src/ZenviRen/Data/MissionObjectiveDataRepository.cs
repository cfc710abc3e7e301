/*
 * Loads objective descriptions keyed by EvtaRel.ObjectiveType once, at construction.
 * GetObjectiveDesc translates an entry's DescKey, and GetObjectiveDescKey returns the key
 * untranslated.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using IxmeZa;
using ZenviRen.Localization;

namespace ZenviRen.Data
{
    public class MissionObjectiveDataRepository
    {
        private readonly Dictionary<EvtaRel.ObjectiveType, MissionObjectiveData> Data;

        public MissionObjectiveDataRepository()
        {
            Data = BundleResources.LoadEncodedJson<Dictionary<EvtaRel.ObjectiveType, MissionObjectiveData>>("Data/MissionObjectiveData");
        }

        public string GetObjectiveDesc(EvtaRel.ObjectiveType type)
        {
            // The indexer throws KeyNotFoundException for a type absent from the loaded data; the
            // same holds in GetObjectiveDescKey.
            var data = Data[type];
            return DB.LocalizationDataRepository.TranslateText(data.DescKey);
        }
        public string GetObjectiveDescKey(EvtaRel.ObjectiveType type)
        {
            return Data[type].DescKey;
        }
    }
}
