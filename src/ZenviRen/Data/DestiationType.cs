/*
 * Move destination kinds; ToTarget is 0 and the default, ToOutOfScreen is 1.
 */
namespace ZenviRen.Data
{
    /// <summary>
    /// 攻撃する演出の移動先タイプ
    /// </summary>
    public enum DestiationType
    {
        ToTarget,
        ToOutOfScreen
    }
}
