namespace EvtaRel.Duel
{
    /// <summary>
    /// Groups of duel types that share a rule.
    /// </summary>
    public static class DuelTypeExtMethod
    {
        /// <summary>
        /// Duels against another person, played through the room server.
        /// </summary>
        public static bool IsPvp(this DuelType duelType)
        {
            switch (duelType)
            {
                case DuelType.RandomPVP:
                case DuelType.FriendPVP:
                case DuelType.RankingPVP:
                case DuelType.SlotPVP:
                case DuelType.LabArena:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Duels whose state the server holds.
        /// </summary>
        public static bool IsNetworked(this DuelType duelType)
        {
            return duelType.IsPvp() || duelType == DuelType.ServerPVE;
        }

        public static bool IsSlotMachineMode(this DuelType duelType)
        {
            return duelType == DuelType.SlotPVE || duelType == DuelType.SlotPVP;
        }

        /// <summary>
        /// Duels driven by a stage scenario.
        /// </summary>
        public static bool IsScripted(this DuelType duelType)
        {
            switch (duelType)
            {
                case DuelType.PVE:
                case DuelType.SpecialMission:
                case DuelType.CampaignStage:
                case DuelType.OriginalStory:
                case DuelType.Trial:
                case DuelType.Roguelike:
                case DuelType.Infinity:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Duels in which script and debug actions are accepted. Scenarios play through them, so
        /// every scripted duel allows them.
        /// </summary>
        public static bool IsDebugUsable(this DuelType duelType)
        {
            return duelType.IsScripted();
        }

        /// <summary>
        /// Story duels show the user's discarded cards.
        /// </summary>
        public static bool IsDiscardVisualized(this DuelType duelType)
        {
            return duelType == DuelType.CampaignStage || duelType == DuelType.OriginalStory;
        }

        public static bool IsTurnMarkerOff(this DuelType duelType)
        {
            return duelType.IsSlotMachineMode();
        }
    }
}
