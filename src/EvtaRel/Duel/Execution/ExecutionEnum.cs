/*
 * Hand-card modifier kinds: a cost change that Adds or Sets, and two trigger modifiers.
 */
namespace EvtaRel.Duel.Execution {
    public enum HandCardCostModifyType {
        Add,
        Set,
    }

    public enum HandCardTriggerModifyType {
        Silence,
        Disposable,
    }
}
