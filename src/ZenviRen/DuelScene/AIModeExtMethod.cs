/*
 * Maps a mode name from configuration to an AIMode, falling back to AIMode.Default for null, empty
 * or unrecognised names.
 */
using EvtaRel.Duel.AI;

namespace ZenviRen.DuelScene
{
    public static class AIModeExtMethod
    {
        public static AIMode ConvertConfigModeString(this string aiMode)
        {
            if (string.IsNullOrEmpty(aiMode))
                return AIMode.Default;

            // The input is lowercased before matching, so "Arena", "ARENA" and "arena" all give
            // AIMode.Arena.
            switch (aiMode.ToLower())
            {
                case "campaign": return AIMode.Campaign;
                case "comics": return AIMode.Comics;
                case "arena": return AIMode.Arena;
                case "challenge": return AIMode.Challenge;
                case "specialops": return AIMode.SpecialOps;
                case "aipractice": return AIMode.AIPractice;
                case "turnskip": return AIMode.TurnSkip;
                case "disable": return AIMode.Disable;
                case "onlymove": return AIMode.OnlyMove;
            }


            // Any name outside the listed cases ends here.
            return AIMode.Default;
        }
    }
}
