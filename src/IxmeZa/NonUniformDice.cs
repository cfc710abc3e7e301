using System.Collections.Generic;

using Random = UnityEngine.Random;

namespace IxmeZa
{
	/// <summary>
	/// 면마다 가중치가 다른 주사위: 각 값은 전체 가중치 중 자기 가중치만큼의 확률로 나온다.
	/// </summary>
	public class NonUniformDice<T>
	{
		private readonly List<int> weights = new List<int>();
		private readonly List<T> values = new List<T>();
		private int totalWeight;

		public int Count { get { return values.Count; } }

		public void Add(int weight, T value)
		{
			weights.Add(weight);
			values.Add(value);
			totalWeight += weight;
		}

		public T Roll()
		{
			int dice = Random.Range(0, totalWeight);
			for (int i = 0; i < values.Count; ++i)
			{
				if (dice < weights[i])
					return values[i];
				dice -= weights[i];
			}
			return values[values.Count - 1];
		}
	}
}
