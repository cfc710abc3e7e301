/*
 * Presentation target kinds; None is 2, so the zero default is Character.
 */
namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 演出対象の属性
    /// </summary>
    public enum CombatDataType
    {
        Character,
        Leader,
        None,
    }
}
