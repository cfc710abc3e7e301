/*
 * Fieldless request and reply; nothing travels besides the call itself.
 */
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class RankingPVP_Confirm
	{
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}

		public class Ret : IJsonMessage
		{
			public Ret()
			{
			}
		}
	}
}
