// Stand-in for Silvervine's SilvervineServerEngine.IJsonMessage (marks a message sent as JSON).
namespace SilvervineServerEngine
{
    public interface IJsonMessage
    {
    }
}
