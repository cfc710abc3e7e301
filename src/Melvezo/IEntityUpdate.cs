/*
 * Entity contract that adds an Update call to the Cleanup it inherits from IEntityBase.
 */
namespace Melvezo
{
    public interface IEntityUpdate : IEntityBase
    {
        void Update();
    }
}
