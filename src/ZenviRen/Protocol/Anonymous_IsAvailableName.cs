/*
 * Checks whether a user name is free: the request carries the name, asserted non-null, and the
 * reply a single boolean.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Anonymous_IsAvailableName
	{
		/// <summary>
		/// ユーザ名
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string name;
			public Arg(string name)
			{
				this.name = name;
				Assert.IsNotNull(name, "must not be null: name string");
			}
		}

		/// <summary>
		/// ユーザ名が使えるかどうか
		/// </summary>
		public class Ret : IJsonMessage
		{
			public bool isAvailable;
			public Ret(bool isAvailable)
			{
				this.isAvailable = isAvailable;
			}
		}
	}
}
