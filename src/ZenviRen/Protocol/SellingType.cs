/*
 * Selling kinds numbered Once = 0 to Periodic = 4; Count is 5.
 */
namespace ZenviRen.Protocol 
{
    public enum SellingType 
    {
        Once,
        TimeBonus,
        Fixed,
        Random,
        Periodic,
        Count
    }
}
