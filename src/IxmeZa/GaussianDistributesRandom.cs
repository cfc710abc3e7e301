using System;

namespace IxmeZa
{
	/// <summary>
	/// Normally distributed random numbers drawn from a System.Random.
	/// </summary>
	public static class GaussianDistributesRandom
	{
		/// <summary>
		/// One draw with the given mean and standard deviation (Box-Muller transform).
		/// </summary>
		public static double NextGaussian(Random random, double mean, double standardDeviation)
		{
			// 1 - NextDouble() lies in (0, 1], so the logarithm stays finite.
			double u1 = 1.0 - random.NextDouble();
			double u2 = random.NextDouble();
			double standardNormal = Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Sin(2.0 * Math.PI * u2);
			return mean + standardDeviation * standardNormal;
		}
	}
}
