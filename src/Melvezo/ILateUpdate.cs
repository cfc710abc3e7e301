/*
 * Contract for a LateUpdate call paired with an integer priority value.
 */
namespace Melvezo
{
    public interface ILateUpdate
    {
        int LateUpdatePriority { get; }
        void LateUpdate();
    }
}
