/*
 * Four resettable entity contracts that mirror the disposable ones. Setup takes zero to three
 * typed arguments, and Cleanup is inherited through IEntityBase.
 */
namespace Melvezo
{
    public interface IResettableEntity : IResettableEntityBase, IEntityBase
    {
        void Setup();
    }

    public interface IResettableEntity<T1> : IResettableEntityBase, IEntityBase
    {
        void Setup(T1 arg1);
    }

    public interface IResettableEntity<T1, T2> : IResettableEntityBase, IEntityBase
    {
        void Setup(T1 arg1, T2 arg2);
    }

    public interface IResettableEntity<T1, T2, T3> : IResettableEntityBase, IEntityBase
    {
        void Setup(T1 arg1, T2 arg2, T3 arg3);
    }
}
