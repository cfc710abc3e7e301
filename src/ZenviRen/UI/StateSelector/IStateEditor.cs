namespace ZenviRen.UI.StateSelector {
    /// <summary>
    /// Marks a selector whose states are edited in the inspector.
    /// </summary>
    public interface IStateEditor {
    }
}
