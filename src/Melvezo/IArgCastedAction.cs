/*
 * Contracts for wrappers that are first set up from a method object and then invoked with one
 * object argument.
 */
using System;

namespace Melvezo
{
    public interface IArgCastedAction : IArgCastedActionBase
    {
        void Invoke(object argToCast);
    }

    public interface IArgCastedActionBase
    {
        Type DelegateType { get; }
        bool IsSetuped { get; }

        void Setup(object method);
    }
}
