namespace IxmeZa
{

	/*************************************************************************/
	/// <summary>
	/// 주어진 Size만큼의 인덱스를 갖고, 셔플을 하는 클래스.
	/// </summary>
	public class ShuffledIndices : ShuffledDispensor<int>
	{
		/// <summary>
		/// Holds 0..size-1, each popped once per round.
		/// </summary>
		public ShuffledIndices(int size)
		{
			Count = size;
			items = new int[size];
			for (int i = 0; i < size; ++i)
			{
				items[i] = i;
			}
		}
	}
}
