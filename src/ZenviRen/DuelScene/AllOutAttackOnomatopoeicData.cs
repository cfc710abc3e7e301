namespace ZenviRen.DuelScene
{
    /// <summary>
    /// One onomatopoeia of the all-out attack: its prefab and whether that is a timeline or a
    /// particle effect.
    /// </summary>
    public class AllOutAttackOnomatopoeicData
    {
        public AllOutAttackOnomatopoeicPrefabType EffectPrefabType;
        public string PrefabPath = string.Empty;
    }
}
