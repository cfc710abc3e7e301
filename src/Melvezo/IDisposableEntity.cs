/*
 * Four entity contracts that differ only in how many typed arguments Initialize takes, from zero
 * to three. Each one also combines IDisposableEntityBase and IEntityBase, so it carries Cleanup as
 * well.
 */
namespace Melvezo
{
    public interface IDisposableEntity : IDisposableEntityBase, IEntityBase
    {
        void Initialize();
    }

    public interface IDisposableEntity<T1> : IDisposableEntityBase, IEntityBase
    {
        void Initialize(T1 arg1);
    }

    public interface IDisposableEntity<T1, T2> : IDisposableEntityBase, IEntityBase
    {
        void Initialize(T1 arg1, T2 arg2);
    }

    public interface IDisposableEntity<T1, T2, T3> : IDisposableEntityBase, IEntityBase
    {
        void Initialize(T1 arg1, T2 arg2, T3 arg3);
    }
}
