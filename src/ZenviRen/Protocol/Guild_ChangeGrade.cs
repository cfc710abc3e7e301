/*
 * Sets a member's grade, naming the member by user name, and returns the guild view.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Guild_ChangeGrade
	{
		/// <summary>
		/// メンバー名、新しい等級（Member、Elder、CoLeader、Leader）
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string userName;
			/// <summary>
			/// grade is a plain string rather than an enum, so a misspelled grade still passes this
			/// constructor; only nulls are asserted.
			/// </summary>
			public string grade;
			public Arg(string userName, string grade)
			{
				this.userName = userName;
				this.grade = grade;
				Assert.IsNotNull(userName, "must not be null: userName string");
				Assert.IsNotNull(grade, "must not be null: grade string");
			}
		}

		/// <summary>
		/// メンバーの等級を変える: 所属ギルド
		/// </summary>
		public class Ret : IJsonMessage
		{
			public GuildInfo guild;
			public Ret(GuildInfo guild)
			{
				this.guild = guild;
				Assert.IsNotNull(guild, "must not be null: guild GuildInfo");
			}
		}
	}
}
