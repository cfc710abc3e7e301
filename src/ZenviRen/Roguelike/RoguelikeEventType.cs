/*
 * Roguelike event kinds; DuelNormal is 0, and Unknown, the last, is 7.
 */
namespace ZenviRen.Roguelike {
    public enum RoguelikeEventType {
        DuelNormal,
        DuelMinorBoss,
        DuelMainBoss,
        DuelAvoidable,
        Rest,
        ReviseDeck,
        PowerUp,
        Unknown
    }
}
