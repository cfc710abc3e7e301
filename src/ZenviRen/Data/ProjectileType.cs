namespace ZenviRen.Data
{
    /// <summary>
    /// 飛翔体の種類
    /// </summary>
    public enum ProjectileType
    {
        /// <summary>
        /// Default is 0; values follow position with no explicit numbers.
        /// </summary>
        Default,
        Beam,
        Missile,
        Firearm,
        Spiderweb,
        Knife,
        Bomb,
        /// <summary>
        /// 氷結エナジー
        /// </summary>
        EnergyPiece,
        /// <summary>
        /// 強制移動(画面上を移動する演出を追加したいため作成、演出なしの場合はNoneを付与した方が良い？)
        /// </summary>
        OnScreen,
        /// <summary>
        /// Appended last at 9, so earlier values stayed the same.
        /// </summary>
        GuidedMissile,
        /// <summary>
        /// A shot that bends sideways on its way and stays where it lands until it is moved on
        /// (MoveToDirection).
        /// </summary>
        Curve,
        /// <summary>
        /// A missile that drops on its target from above along a parabola.
        /// </summary>
        ParabolicMissile,
    }
}
