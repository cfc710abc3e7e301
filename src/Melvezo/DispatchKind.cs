/*
 * Names three dispatch kinds, Dispatch, Request and Reply; Default has the same value as Dispatch.
 */
namespace Melvezo
{
    public enum DispatchKind
    {
        Dispatch,
        Request,
        Reply,
        Default = Dispatch
    }
}
