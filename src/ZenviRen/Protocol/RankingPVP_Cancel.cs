/*
 * Request and reply with no fields; the call itself is the message.
 */
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class RankingPVP_Cancel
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
