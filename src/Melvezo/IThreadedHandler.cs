/*
 * Contract for a handler that receives its message as a plain object.
 */
namespace Melvezo
{
    public interface IThreadedHandler
    {
        void Handle(object msg);
    }
}
