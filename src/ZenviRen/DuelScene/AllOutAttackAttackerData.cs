/*
 * Works out who takes part in an all-out attack from its per-slot combat results. The
 * constructor's steps must run in this order: unique attackers are collected first, then the main
 * attacker is taken from the last combat, then the rest are the unique attackers minus the main
 * one. The slot list, formation ID and formation all come from the unique attackers. Example:
 * attackers A, B, A, C give unique [A, B, C], main C and rest [A, B].
 */
using System.Collections.Generic;
using System.Linq;
using static ZenviRen.Data.DB;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public class AllOutAttackAttackerData
    {
        private List<CombatCharacterResult> attackers;

        public AllOutAttackAttackerData(List<CombatPerSlotLeaderResult> combatResults)
        {
            CombatResults = combatResults;
            ExtractUniqueAttackers();
            SelectMainAttacker();
            SelectRestAttackers();
            SlotEnums = attackers.Select(attacker => attacker.SlotEnum).ToList();
            FormationID = new AllOutAttackFormationID(SlotEnums);
            Formation = AllOutAttackFormationRepository.GetFormation(FormationID);
        }

        public List<CombatPerSlotLeaderResult> CombatResults { get; private set; }

        public List<SlotEnum> SlotEnums { get; private set; }

        public CombatCharacterResult MainAttacker { get; private set; }

        public List<CombatCharacterResult> RestAttackers { get; private set; }

        public AllOutAttackFormationID FormationID { get; private set; }

        public AllOutAttackFormation Formation { get; private set; }

        private void ExtractUniqueAttackers()
        {
            // GroupBy keeps first-appearance order, so a card that attacks twice appears once, at
            // its first position.
            attackers = CombatResults.GroupBy( combat => combat.Attacker.CardID ).Select(group => group.First()).Select(combat => combat.Attacker).ToList();
        }

        private void SelectMainAttacker()
        {
            CombatPerSlotLeaderResult lastCombat = CombatResults.LastOrDefault();
            if (lastCombat != null)
            {
                MainAttacker = lastCombat.Attacker;
            }
        }

        private void SelectRestAttackers()
        {
            RestAttackers = new List<CombatCharacterResult>(attackers);
            // Attackers are unique by card ID, so at most one entry matches here.
            RestAttackers.Remove(attacker => attacker.CardID == MainAttacker.CardID);
        }

        public int NumAttackers()
        {
            return attackers.Count;
        }
    }
}
