/*
 * Argument-cast action contracts in which one or two typed arguments come first and the object to
 * cast comes last.
 */
namespace Melvezo
{
    public interface IRearArgCastedAction<TArg1> : IArgCastedActionBase
    {
        void Invoke(TArg1 arg1, object argToCast);
    }

    public interface IRearArgCastedAction<TArg1, TArg2> : IArgCastedActionBase
    {
        void Invoke(TArg1 arg1, TArg2 arg2, object argToCast);
    }
}
