/*
 * Names seven ways to order slots: by distance from an origin, by angle around it, or by column or
 * row.
 */
namespace IxmeZa
{
    public enum SlotSortType
    {
        NearFromOrigin,
        FarFromOrigin,
        ClockwiseAroundOrigin,
        NearFromOriginColumn,
        NearFromOriginRow,
        Column,
        Row,
    }
}
