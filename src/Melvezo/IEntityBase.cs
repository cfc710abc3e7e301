namespace Melvezo
{
    /// <summary>
    /// Every entity interface here derives from this, so every entity has Cleanup.
    /// </summary>
    public interface IEntityBase
    {
        /// <summary>
        /// Do not call this directly.
        /// </summary>
        void Cleanup();
    }
}
