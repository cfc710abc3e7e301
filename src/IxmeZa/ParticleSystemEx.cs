using UnityEngine;

namespace IxmeZa
{
	public static class ParticleSystemEx
	{
		/// <summary>
		/// The longest start delay the system can draw.
		/// </summary>
		public static float GetMaxStartDelay(this ParticleSystem particleSystem)
		{
			return GetMax(particleSystem.main.startDelay);
		}

		/// <summary>
		/// The longest lifetime a particle of the system can be given.
		/// </summary>
		public static float GetMaxLifetime(this ParticleSystem particleSystem)
		{
			return GetMax(particleSystem.main.startLifetime);
		}

		/// <summary>
		/// A constant is its value, two constants the larger, a curve its multiplier (the curves
		/// run from 0 to 1).
		/// </summary>
		static float GetMax(ParticleSystem.MinMaxCurve curve)
		{
			switch (curve.mode)
			{
				case ParticleSystemCurveMode.Constant:
					return curve.constant;
				case ParticleSystemCurveMode.TwoConstants:
					return Mathf.Max(curve.constantMin, curve.constantMax);
				default:
					return curve.curveMultiplier;
			}
		}
	}
}
