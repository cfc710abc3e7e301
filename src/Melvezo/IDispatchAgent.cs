/*
 * Contract for a named target with an Id that can check whether it handles a message, and can
 * dispatch a message with a filter.
 */
namespace Melvezo
{
    public interface IDispatchAgent
    {
        bool IsValid { get; }
        object Raw { get; }
        string Name { get; }
        IdKey Id { get; }

        bool IsHandleable(MessageCore msg, object filter);

        bool Dispatch(MessageBase msg, object filter);
    }
}
