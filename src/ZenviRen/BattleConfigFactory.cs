/*
 * Picks the battle configuration for a duel from the repository, and returns null when the
 * "UseBattleConfig" setting is off or no entry matches the key.
 */
using ZenviRen.Data;
using EvtaRel.Data;
using EvtaRel.Duel;

namespace ZenviRen
{
    public static class BattleConfigFactory
    {
        public static BattleConfigData CreateBattleConfig(DuelType duelType, int stageId = 0)
        {
            var useBattleConfig = Melvezo.GameSystem.Config.GetBool("UseBattleConfig", false);

            var dataKey = duelType.ToString();

            if (duelType == DuelType.Trial)
            {
                // Trial duels are split by stage: stage 300004 or higher reads "TrialB", and
                // anything lower, including the default 0, reads "TrialA".
                dataKey = stageId >= 300004 ? "TrialB" : "TrialA";
            }

            if (!useBattleConfig)
            {
                return null;
            }
            
            if (!ZenviRen.Data.DB.BattleConfigDataRepository.BattleConfigData.ContainsKey(dataKey))
            {
                return null;
            }

            return ZenviRen.Data.DB.BattleConfigDataRepository.BattleConfigData[dataKey];
        }
   
    }
}
