/*
 * Exposes a Dispatcher to code that reaches it through its holder.
 */
namespace Melvezo
{
    public interface IDispatcherHolder
    {
        Dispatcher Dispatcher { get; }
    }
}
