/*
 * Read-only advanced arena penalty values; MemberSerialization.Fields lets Newtonsoft.Json fill
 * the readonly fields directly.
 */
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    [JsonObject(MemberSerialization.Fields)]
    public class AdvancedArenaPaneltyData
    {
        public readonly int MyLeaderHp;

        public readonly int OpponentResource;
        public readonly int OpponentATKHP;
        public readonly int OpponentCard;
        public readonly int OpponentCardUpgrade;
        public readonly int WinningStreakBonus;
    }
}
