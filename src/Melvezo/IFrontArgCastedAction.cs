/*
 * Argument-cast action contracts in which the object to cast comes first, followed by one or two
 * typed arguments.
 */
namespace Melvezo
{
    public interface IFrontArgCastedAction<TArg1> : IArgCastedActionBase
    {
        void Invoke(object argToCast, TArg1 arg1);
    }

    public interface IFrontArgCastedAction<TArg1, TArg2> : IArgCastedActionBase
    {
        void Invoke(object argToCast, TArg1 arg1, TArg2 arg2);
    }
}
