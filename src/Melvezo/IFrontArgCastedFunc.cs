/*
 * Same front-cast order as the actions, but Invoke returns a TRet after taking the object and one
 * or two typed arguments.
 */
namespace Melvezo
{
    public interface IFrontArgCastedFunc<TArg1, TRet> : IArgCastedActionBase
    {
        TRet Invoke(object argToCast, TArg1 arg1);
    }

    public interface IFrontArgCastedFunc<TArg1, TArg2, TRet> : IArgCastedActionBase
    {
        TRet Invoke(object argToCast, TArg1 arg1, TArg2 arg2);
    }
}
