/*
 * Argument-cast wrapper variant whose Invoke takes an object and returns a TRet.
 */
namespace Melvezo
{
    public interface IArgCastedFunc<TRet> : IArgCastedActionBase
    {
        TRet Invoke(object argToCast);
    }
}
