using System.Collections.Generic;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// 配布した物: one entry per item, as the mail parser reads it.
	/// </summary>
	public class ParcelOutput
	{
		public List<string[]> Data;
		public ParcelOutput(List<string[]> Data)
		{
			this.Data = Data;
		}
	}
}
