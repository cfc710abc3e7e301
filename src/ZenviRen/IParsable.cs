/*
 * Contract with one Parse method that takes and returns nothing.
 */
namespace ZenviRen
{
    public interface IParsable
    {
        void Parse();
    }
}
