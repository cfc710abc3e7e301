namespace ZenviRen.Data
{
    /// <summary>
    /// A tier of the laboratory arena; its rows have the ranking arena's columns.
    /// </summary>
    public class PVPMainRuleLaboratoryData : CompetitiveArenaData
    {
    }
}
