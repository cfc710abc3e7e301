using System.Collections.Generic;
using System.Linq;
using EvtaRel.Duel;
using static ZenviRen.Data.DB;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The lines of the duel's battle log, from the localized formats "Text/BattleLog/...": {0}
    /// is the actor's shown name, {1} the other card's or the targets' names, or the number of
    /// resources gained. A format missing from the table gives an empty line.
    /// </summary>
    public static class BattleLogFactory
    {
        public static string Recruit(string cardName, int getResourceCount)
        {
            return Format("Text/BattleLog/Recruit", CardName(cardName), getResourceCount);
        }

        public static string Move(string cardName, int getResourceCount)
        {
            return Format("Text/BattleLog/Move", CardName(cardName), getResourceCount);
        }

        public static string AttackAlone(string attackerName, string defenderName)
        {
            return Format("Text/BattleLog/AttackAlone", CardName(attackerName), CardName(defenderName));
        }

        public static string KnockOut(string cardName)
        {
            return Format("Text/BattleLog/KnockOut", CardName(cardName));
        }

        public static string Trigger(string actorName, List<TargetInfo> targets)
        {
            return Format("Text/BattleLog/Trigger", CardName(actorName), TargetNames(targets));
        }

        public static string LeaderSkill(string actorName, List<TargetInfo> targets)
        {
            return Format("Text/BattleLog/LeaderSkill", CardName(actorName), TargetNames(targets));
        }

        /// <summary>
        /// The card's own line of its trigger's log, by index ("Text/BattleLog/{card}/{index}").
        /// </summary>
        public static string TriggerByIndex(string cardName, int index)
        {
            return Format("Text/BattleLog/" + cardName + "/" + index, CardName(cardName));
        }

        private static string Format(string key, params object[] args)
        {
            var format = LocalizationDataRepository.TranslateText(key);
            return format == null ? string.Empty : string.Format(format, args);
        }

        private static string CardName(string cardName)
        {
            var cardData = cardName == null ? null : CardDataRepository.GetCardData(cardName);
            var shownName = cardData == null ? null : LocalizationDataRepository.TranslateText(cardData.currentAliasKey);
            return shownName ?? cardName ?? string.Empty;
        }

        private static string TargetNames(List<TargetInfo> targets)
        {
            return string.Join(", ", targets.Where(target => !string.IsNullOrEmpty(target.TargetName)).Select(target => CardName(target.TargetName)));
        }
    }
}
