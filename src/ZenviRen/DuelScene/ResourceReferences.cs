namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Paths of the effect prefabs that handlers load by a fixed name rather than from
    /// presentation data.
    /// </summary>
    public static class ResourceReferences
    {
        public const string PunisherBullet = "Prefabs/FX/Fx_Duel_Punisher_Bullet";
    }
}
