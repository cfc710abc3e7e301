/*
 * Builds display text for a mission's target and condition. GetTargetDesc chooses its source by
 * objective type. Stage objectives decode a numeric stage id and consult the campaign, special
 * mission or event repositories. Season, card and synergy targets go through their own translation
 * keys. Any other target goes to GetDesc, which looks it up in the MissionTargetData table loaded
 * at construction. GetConditionDesc translates only a leader card condition and otherwise passes
 * the condition through unchanged.
 */
using EvtaRel;
using Newtonsoft.Json;
using System.Collections.Generic;
using Melvezo;
using IxmeZa;
using ZenviRen.Localization;

namespace ZenviRen.Data
{
    public class MissionTargetDataRepository
    {
        private readonly Dictionary<string, MissionTargetData> Data;

        public MissionTargetDataRepository()
        {
            Data = BundleResources.LoadEncodedJson<Dictionary<string, MissionTargetData>>("Data/MissionTargetData");
        }

        public string GetTargetDesc(ObjectiveType type, string target)
        {
            switch (type)
            {
                case ObjectiveType.WinStage:
                case ObjectiveType.ClearStage:
                    int id = target.ToInt();

                    string categoryKey;
                    int chapter;
                    int number;
                    // Integer division by 100000 selects the category. For example, 104012 gives 1
                    // (story), 205003 gives 2 (special) and 400001 gives 4 (event). Category 3,
                    // and any id below 100000, gives 0 or another unlisted value, which falls to
                    // the default and returns an empty string.
                    int stageCategory = id / 100000;
                    switch (stageCategory)
                    {
                        case 1:
                            categoryKey = "story";
                            chapter = DB.CampaignStageDataManager.GetChapterNumByStageID(id);
                            number = DB.CampaignStageDataManager.GetStageDataByID(id).Number;
                            break;
                        case 2:
                            // This whole string is passed to GetDesc as a single table key; if the
                            // table lacks it, the string itself is returned as the label.
                            categoryKey = "special,special_hard";
                            chapter = DB.SpecialMissionDataManager.GetChapterNumberByID(id);
                            number = DB.SpecialMissionDataManager.GetStageOrderByID(id);
                            break;
                        case 4:
                            return DB.LocalizationDataRepository.TranslateText(DB.EventModeDataRepository.GetStageData(id).TitleKey);
                        default:
                            return string.Empty;
                    }
                    // For example, the translated story label with chapter 3 and number 5 yields
                    // "<label> 3-5".
                    return $"{GetDesc(categoryKey)} {chapter}-{number}";

                case ObjectiveType.UseCardSeason:
                    // Builds the season key from the target, so a target of "Winter" looks up
                    // "Text/SeasonName/Winter".
                    string key = $"Text/SeasonName/{target}";
                    return DB.LocalizationDataRepository.TranslateText(key);

                case ObjectiveType.UseCardName:
                    var cardData = DB.CardDataRepository.GetCardData(target);
                    return DB.LocalizationDataRepository.TranslateText(cardData.currentAliasKey);

                case ObjectiveType.UseCardSynergy:
                    var synergyData = DB.SynergyDataRepository.GetSynergyData(target);
                    return DB.LocalizationDataRepository.TranslateText(synergyData.DisplayNameKey);
                default:
                    return GetDesc(target);
            }
        }

        /// <summary>
        /// Only WinModeWithLeader is translated, and only when the condition names a known card.
        /// Every other case returns the condition text as given.
        /// </summary>
        public string GetConditionDesc(ObjectiveType type, string condition)
        {
            if(type == ObjectiveType.WinModeWithLeader)
            {
                var cardData = DB.CardDataRepository.GetCardData(condition);
                if (cardData != null)
                {
                    return DB.LocalizationDataRepository.TranslateText(cardData.currentAliasKey);
                }
            }

            return condition;
        }

        /// <summary>
        /// A null target gives an empty string, and a target missing from the table is returned
        /// unchanged, so the raw identifier is what gets shown.
        /// </summary>
        private string GetDesc(string target)
        {
            if (target != null)
            {
                MissionTargetData data;
                if (Data.TryGetValue(target, out data))
                {
                    return DB.LocalizationDataRepository.TranslateText(data.DescKey);
                }
                return target;
            }

            return string.Empty;

        }
    }
}
