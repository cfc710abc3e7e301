namespace ZenviRen.Data
{
    /// <summary>
    /// What a card rarity trades in: the particle money (ParticleName) spent on its extra copies
    /// at level-up (RatioOfExtraToParticle particles a copy) and given when a copy is decomposed
    /// (ParticleExchange, MaxLevelExtraParticleExchange for a copy beyond the maximum level).
    /// </summary>
    public class CardRarityData
    {
        public string ParticleName;
        public int RatioOfExtraToParticle;
        public int ParticleExchange;
        public int MaxLevelExtraParticleExchange;
    }
}
