/*
 * Rear-cast counterparts that return a TRet: the typed arguments come first and the object to cast
 * is the final parameter.
 */
namespace Melvezo
{
    public interface IRearArgCastedFunc<TArg1, TRet> : IArgCastedActionBase
    {
        TRet Invoke(TArg1 arg1, object argToCast);
    }

    public interface IRearArgCastedFunc<TArg1, TArg2, TRet> : IArgCastedActionBase
    {
        TRet Invoke(TArg1 arg1, TArg2 arg2, object argToCast);
    }
}
