/*
 * Request and reply for reading event news: the request is empty, and the reply carries a list of
 * EventNewsItem that its constructor asserts is present, though it may be empty.
 */
using System.Collections.Generic;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Account_ReadEventNews
	{
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}

		/// <summary>
		/// The events announced now.
		/// </summary>
		public class Ret : IJsonMessage
		{
			public List<EventNewsItem> eventNews;
			public Ret(List<EventNewsItem> eventNews)
			{
				this.eventNews = eventNews;
				Assert.IsNotNull(eventNews, "must not be null: eventNews List<EventNewsItem>");
			}
		}
	}
}
