/*
 * Effect kinds; None is last (2), so the zero default is ParticleSystem.
 */
namespace ZenviRen.Data
{
    /// <summary>
    /// エフェクトタイプ
    /// </summary>
    public enum EffectType
    {
        ParticleSystem,
        Timeline,
        None
    }
}
