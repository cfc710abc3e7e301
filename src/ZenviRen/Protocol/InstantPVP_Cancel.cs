/*
 * Request and reply both have no fields, so making the call is the whole message.
 */
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class InstantPVP_Cancel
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
