/*
 * Two yield kinds, Action (0, the default) and UI (1).
 */
namespace ZenviRen.Cutscene {
    public enum YieldType {
        Action,
        UI,
    }
}
