/*
 * Registers a user under a chosen name; the token in the reply is the kind of value
 * Anonymous_LoginSession takes to log in.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Anonymous_NewUser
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
		/// 新しいユーザを登録する: ユーザID、ログイン用トークン
		/// </summary>
		public class Ret : IJsonMessage
		{
			public long userId;
			public string token;
			public Ret(long userId, string token)
			{
				this.userId = userId;
				this.token = token;
				// userId goes unchecked; the token is asserted, as the login request asserts its
				// own.
				Assert.IsNotNull(token, "must not be null: token string");
			}
		}
	}
}
