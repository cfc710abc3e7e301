/*
 * Unlike InstantPVP_Wait, this wait sends no deck slot; both messages have no fields.
 */
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class LabArena_Wait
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
