using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Which parts of the all-out attack presentation play. Each attack determines them anew,
    /// unless a script locked the options it set (LockOption).
    /// </summary>
    public class AllOutAttackOptionModule : Melvezo.Module
    {
        private readonly Dictionary<BattlelineAttackType, bool> options = new Dictionary<BattlelineAttackType, bool>();

        public bool LockOption { get; set; }

        public void SetOption(BattlelineAttackType type, bool value)
        {
            options[type] = value;
        }

        /// <summary>
        /// An option never set is off.
        /// </summary>
        public bool GetOption(BattlelineAttackType type)
        {
            return options.GetOrDefault(type, false);
        }

        /// <summary>
        /// Every part plays; the last character's panel only for the attack that finishes the
        /// leader.
        /// </summary>
        public void DetermineOptions(Duel duel, PlayerNo playerNo, bool isFinish)
        {
            foreach (BattlelineAttackType type in System.Enum.GetValues(typeof(BattlelineAttackType)))
            {
                options[type] = true;
            }

            options[BattlelineAttackType.UseLastCharacterPanel] = isFinish;
        }
    }
}
