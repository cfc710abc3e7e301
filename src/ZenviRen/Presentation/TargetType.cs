/*
 * Internal target kinds; ParticleSystem is 0, the default.
 */
namespace ZenviRen.Presentation
{
    /// <summary>
    /// ターゲット種類
    /// </summary>
    internal enum TargetType
    {
        ParticleSystem,
        Image,
        ColorSelector,
    }
}
