using System.Collections.Generic;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// 配布する物: one entry per item ([product type, name, count]), as the mail parser reads it.
	/// </summary>
	public class ParcelInput
	{
		public List<string[]> Data;
		public ParcelInput(List<string[]> Data)
		{
			this.Data = Data;
		}
	}
}
