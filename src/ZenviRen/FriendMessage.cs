/*
 * Turns a friend notification, a JSON array such as ["invited", name], into a typed message: the
 * first element selects FriendInvitedMessage for "invited" or FriendAcceptedMessage for
 * "accepted", and the second becomes Name. Any other type string throws; these subclasses are the
 * message types FriendModule's handlers take.
 */
using System;
using Melvezo;
using Newtonsoft.Json.Linq;

namespace ZenviRen
{
	public class FriendMessage : MessageBase
	{
		public FriendMessage()
		{ }

		public static FriendMessage Parse(string msg)
		{
			JArray contentObjs = JArray.Parse(msg);
			string messageType = contentObjs[0].Value<string>();

			if(messageType == "invited")
			{
				return new FriendInvitedMessage(contentObjs[1].Value<string>());
			}
			else if(messageType == "accepted")
			{
				return new FriendAcceptedMessage(contentObjs[1].Value<string>());
			}
			else
			{
				throw new Exception("알 수 없는 메시지 타입");
			}
		}
	}
	public class FriendInvitedMessage : FriendMessage
	{
		public FriendInvitedMessage(string name)
		{
			Name = name;
		}

		public string Name { get; internal set; }
	}

	public class FriendAcceptedMessage : FriendMessage
	{
		public FriendAcceptedMessage(string name)
		{
			Name = name;
		}

		public string Name { get; internal set; }
	}
}
