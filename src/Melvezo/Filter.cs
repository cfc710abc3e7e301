/*
 * Enum with two members, This and Override, valued zero and one in that order.
 */
namespace Melvezo
{
    public enum Filter
    {
        This,
        Override
    }
}
