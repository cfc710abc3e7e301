using ZenviRen.Data;

namespace ZenviRen.Roguelike
{
	/// <summary>
	/// 전투 승리시 리더 Hp 회복
	/// </summary>
	public class PowerUp_E : PowerUp_0
	{
		/// <summary>
		/// Same condition and heal as PowerUp_0; only the type differs.
		/// </summary>
		public PowerUp_E(PowerUpData data)
			: base(data)
		{ }
	}
}
