using System;
using System.Collections.Generic;

using Random = UnityEngine.Random;

namespace IxmeZa
{
	/***************************************************************/
	/// <summary>
	/// 셔플 알고리즘이 적용된 디스펜서.
	/// UI쪽 기능으로, 반드시 OnNetworkDependantUpdate로만 호출해주세요.
	/// </summary>
	public class ShuffledDispensor<T>
	{
		protected ShuffledDispensor() { }

		public ShuffledDispensor(params T[] items_)
		{
			Count = items_.Length;
			// Uses the caller's array and reorders it. The list constructor copies.
			items = items_;
		}

		public ShuffledDispensor(List<T> itemList)
		{
			Count = itemList.Count;
			items = itemList.ToArray();
		}

		public int					Count { get; protected set; }
		/// <summary>
		/// Moves each pick past the live range, so every item comes out once per round. When empty,
		/// the whole permuted array becomes live again.
		/// </summary>
		public T					Pop()
		{
			if (Count < 1)//기존 뽑을 수 있던 아이템은 새로 섞기
			{
				Count = items.Length;
				UnityEngine.Debug.LogWarning("모든 아이템을 사용하여, 새로 섞은 뒤 반환합니다.");
			}

			var rand = Random.Range(0, Count);
			var ret = items[rand];
			items[rand] = items[Count - 1];
			items[Count - 1] = ret;
			--Count;
			return ret;
		}

		protected T[]				items;
	}
}
