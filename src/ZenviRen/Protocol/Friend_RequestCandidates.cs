/*
 * Asks for friend suggestions: Arg gives how many to return, and Ret gives the suggested user
 * names as a non-null list.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Friend_RequestCandidates
	{
		/// <summary>
		/// 推薦するユーザの数
		/// </summary>
		public class Arg : IJsonMessage
		{
			/// <summary>
			/// count is not checked here, so zero or a negative value passes through unchanged;
			/// only reference arguments get a null assertion.
			/// </summary>
			public int count;
			public Arg(int count)
			{
				this.count = count;
			}
		}

		/// <summary>
		/// フレンド候補: まだフレンドでも申請中でもないユーザの名前
		/// </summary>
		public class Ret : IJsonMessage
		{
			public List<string> candidateUserNames;
			public Ret(List<string> candidateUserNames)
			{
				this.candidateUserNames = candidateUserNames;
				Assert.IsNotNull(candidateUserNames, "must not be null: candidateUserNames List<string>");
			}
		}
	}
}
