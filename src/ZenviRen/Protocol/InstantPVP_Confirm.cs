/*
 * Neither message has fields, so making the call is the only signal sent.
 */
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class InstantPVP_Confirm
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
