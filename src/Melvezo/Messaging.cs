/*
 * Defines the message base types: MessageCore packs a success bit, a channel-closed bit, a two-bit
 * dispatch kind, a four-bit tracker id and a 24-bit request id into one 32-bit flag word. The
 * subclasses add send helpers that read FrameworkOption.CordAwareDispatch on each call and take
 * the current Cord's dispatcher, delayed queue or bridge queue, or else the GameSystem ones, then
 * hand the message over. MessageBase sends one-way, QueryBase queries, RequestBase runs request
 * and reply, and the Success variants set the success bit before sending. MessageDirectionUtil
 * flips and tests direction flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



namespace Melvezo
{
	#region Base Message Types

	public class MessageCore // 모든 메시지의 베이스 클래스
	{
		/// <summary>
		/// Layout of the word: bit 31 success, bit 30 channel closed, bits 28–29 kind, bits 24–27
		/// tracker id, bits 0–23 request id; the fields do not overlap, so each accessor below
		/// changes only its own bits.
		/// </summary>
		[Flags]
		public enum Flag : uint
		{
			Success = 1u << 31, // 성공/실패
			ChannelClosed = 1u << 30, // 채널 닫힘 (요청에 대한 응답이 와야할 상황에 채널이 닫혔을 때)

			DispatchKindMask = 3u << 28, // 메시지 종류 식별
			TrackerIdMask = 0x0Fu << 24, // 요청처리의 자동 추적 식별자 (최대 16개)
			RequestIdMask = 0x00FFFFFFu, // 요청 고유 식별자 (최대 16777215) 타입 정보는 생략 (현재 보내는 메시지는 할당된 Id가 항상 다르다. 이것은 요청의 유니크함을 보장하기 위한 주 용도)
		}

		public const int TRACKER_ID_COUNT = 16;

		[RequestReply]
		public Flag FlagValue;

		public object Filter;

		public bool FlagSuccess
		{
			get
			{
				return GetFlag(Flag.Success);
			}
			set
			{
				SetFlag(Flag.Success, value);
			}
		}
		public bool ChannelClosed
		{
			get
			{
				return GetFlag(Flag.ChannelClosed);
			}
			set
			{
				SetFlag(Flag.ChannelClosed, value);
			}
		}



		/// <summary>
		/// Shifts the masked bits down by 28: a word of 0x20000000 reads as kind 2, and the setter
		/// clears the two kind bits before storing the new value.
		/// </summary>
		public DispatchKind FlagKind
		{
			get
			{
				return (DispatchKind)((int)(FlagValue & Flag.DispatchKindMask) >> 28);
			}
			set
			{
				FlagValue = (FlagValue & ~(Flag.DispatchKindMask)) | (Flag)((uint)value << 28);
			}
		}
		/// <summary>
		/// The setter keeps only the low four bits, so 17 is stored and read back as 1; the getter
		/// yields 0–15, matching TRACKER_ID_COUNT.
		/// </summary>
		public int FlagTrackerId
		{
			get
			{
				return (int)(FlagValue & Flag.TrackerIdMask) >> 24;
			}
			set
			{
				FlagValue = (FlagValue & ~(Flag.TrackerIdMask)) | (Flag)(((uint)value & 0x0F) << 24); // 문맥에 따라서 값이 Id가 될 수도 있고 자동으로 할당된 Index가 될 수 있다.
			}
		}
		/// <summary>
		/// The setter keeps the low 24 bits, so 0x01000005 is stored as 5, and the upper flag bits
		/// are left as they were.
		/// </summary>
		public int FlagRequestId
		{
			get
			{
				return (int)(FlagValue & Flag.RequestIdMask);
			}
			set
			{
				FlagValue = (FlagValue & ~(Flag.RequestIdMask)) | (Flag)(value & (int)Flag.RequestIdMask);
			}
		}

		/// <summary>
		/// Wraps to zero past the 24-bit range: 16777215 becomes 16777216, and masking that gives
		/// 0.
		/// </summary>
		public static int GetNextRequestId(int id)
		{
			++id;
			return (id & (int)Flag.RequestIdMask);
		}

		void SetFlag(Flag flag, bool on)
		{
			FlagValue = on ? (FlagValue | flag) : (FlagValue & ~flag);
		}
		/// <summary>
		/// True if any bit of flag is set; the callers pass single-bit flags, so that is the same
		/// as testing that bit.
		/// </summary>
		bool GetFlag(Flag flag)
		{
			return (FlagValue & flag) != 0;
		}





		/// <summary>
		/// Clears success and sets closed together, leaving kind, tracker id and request id intact,
		/// so the reply can still be matched to its request.
		/// </summary>
		public void SetChannelClosed()
		{
			// 요청 메시지 전송 시 채널이 닫혔음/채널과 연결된 상대가 죽었음?
			FlagSuccess = false;
			ChannelClosed = true;
		}





		/// <summary>
		/// Masking before the shift removes bit 31, so a raw word with the success bit set,
		/// negative as an int, still yields a kind of 0–3.
		/// </summary>
		public static DispatchKind ExtractFlagKind(int flag)
		{
			return (DispatchKind)((flag & (int)Flag.DispatchKindMask) >> 28);
		}





		/// <summary>
		/// These three properties use the same rule as the send helpers; the option is read on each
		/// access, so switching it redirects later messages.
		/// </summary>
		protected static Dispatcher Dispatcher
		{
			get
			{
				return FrameworkOption.CordAwareDispatch ? Cord.Current.GetDispatcher() : GameSystem.Dispatcher;
			}
		}
		protected static DelayedMessageQueue DelayedQueue
		{
			get
			{
				return FrameworkOption.CordAwareDispatch ? Cord.Current.GetDelayedQueue() : GameSystem.DelayedMessageQueue;
			}
		}
		protected static MessageBridgeQueue Queue
		{
			get
			{
				return FrameworkOption.CordAwareDispatch ? Cord.Current.GetQueue() : GameSystem.Queue;
			}
		}
	}

	public class MessageBase : MessageCore
	{
		public MessageBase() { }

		/// <summary>
		/// The object the message comes from, set by the assistant that sends it.
		/// </summary>
		public GameObject GameObject;






		/// <summary>
		/// Passes null as the receiver, unlike DispatchTo, and returns what the chosen dispatcher
		/// reports.
		/// </summary>
		public bool Dispatch(object filter = null)
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				return Cord.Current.GetDispatcher().Dispatch(null, this, filter);
			}
			else
			{
				return GameSystem.Dispatcher.Dispatch(null, this, filter);
			}
		}
		public bool DispatchTo(object receiver, object filter = null)
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				return Cord.Current.GetDispatcher().Dispatch(receiver, this, filter);
			}
			else
			{
				return GameSystem.Dispatcher.Dispatch(receiver, this, filter);
			}
		}





		/// <summary>
		/// The float overload waits a delay, the DateTime overloads target a moment in time; both
		/// only enqueue, so nothing is delivered during this call.
		/// </summary>
		public void DelayedDispatch(float delay, object filter = null)
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetDelayedQueue().EnqueueDispatch(delay, null, this, filter);
			}
			else
			{
				GameSystem.DelayedMessageQueue.EnqueueDispatch(delay, null, this, filter);
			}
		}
		public void DelayedDispatch(DateTime targetTime, object filter = null)
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetDelayedQueue().EnqueueDispatch(targetTime, null, this, filter);
			}
			else
			{
				GameSystem.DelayedMessageQueue.EnqueueDispatch(targetTime, null, this, filter);
			}
		}
		public void DelayedDispatchTo(float delay, object receiver, object filter = null)
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetDelayedQueue().EnqueueDispatch(delay, receiver, this, filter);
			}
			else
			{
				GameSystem.DelayedMessageQueue.EnqueueDispatch(delay, receiver, this, filter);
			}
		}
		public void DelayedDispatchTo(DateTime targetTime, object receiver, object filter = null)
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetDelayedQueue().EnqueueDispatch(targetTime, receiver, this, filter);
			}
			else
			{
				GameSystem.DelayedMessageQueue.EnqueueDispatch(targetTime, receiver, this, filter);
			}
		}





		/// <summary>
		/// Puts the message on the bridge queue instead of dispatching it at once, with null in the
		/// queue's first argument.
		/// </summary>
		public void EnqueueDispatch(object filter = null)
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetQueue().EnqueueDispatch(null, null, this, filter);
			}
			else
			{
				GameSystem.Queue.EnqueueDispatch(null, null, this, filter);
			}
		}
		public void EnqueueDispatchTo(object receiver, object filter = null)
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetQueue().EnqueueDispatch(null, receiver, this, filter);
			}
			else
			{
				GameSystem.Queue.EnqueueDispatch(null, receiver, this, filter);
			}
		}
	}

	public class SuccessMessageBase : MessageBase
	{

		public SuccessMessageBase() { }

		public bool Success
		{
			get
			{
				return FlagSuccess;
			}
			set
			{
				FlagSuccess = value;
			}
		}



		/// <summary>
		/// Success is written into the flag word before the send, so receivers read the result from
		/// the message itself; the queued variants below do the same before enqueueing.
		/// </summary>
		public bool DispatchResult(bool success, object filter = null)
		{
			Success = success;
			if (FrameworkOption.CordAwareDispatch)
			{
				return Cord.Current.GetDispatcher().Dispatch(null, this, filter);
			}
			else
			{
				return GameSystem.Dispatcher.Dispatch(null, this, filter);
			}
		}





		public void DelayedDispatchResult(bool success, float delay, object filter = null)
		{
			Success = success;
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetDelayedQueue().EnqueueDispatch(delay, null, this, filter);
			}
			else
			{
				GameSystem.DelayedMessageQueue.EnqueueDispatch(delay, null, this, filter);
			}
		}
		public void DelayedDispatchResult(bool success, DateTime targetTime, object filter = null)
		{
			Success = success;
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetDelayedQueue().EnqueueDispatch(targetTime, null, this, filter);
			}
			else
			{
				GameSystem.DelayedMessageQueue.EnqueueDispatch(targetTime, null, this, filter);
			}
		}





		public void EnqueueDispatchResult(bool success, object filter = null)
		{
			Success = success;
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetQueue().EnqueueDispatch(null, null, this, filter);
			}
			else
			{
				GameSystem.Queue.EnqueueDispatch(null, null, this, filter);
			}
		}
	}

	public class QueryBase : MessageCore
	{
		public QueryBase() { } // QueryType : QueryBase { }



		/// <summary>
		/// Routed through the dispatcher's Query instead of Dispatch, with null as the receiver
		/// unless QueryTo names one.
		/// </summary>
		public bool Query(object filter = null)
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				return Cord.Current.GetDispatcher().Query(null, this, filter);
			}
			else
			{
				return GameSystem.Dispatcher.Query(null, this, filter);
			}
		}
		public bool QueryTo(object receiver, object filter = null)
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				return Cord.Current.GetDispatcher().Query(receiver, this, filter);
			}
			else
			{
				return GameSystem.Dispatcher.Query(receiver, this, filter);
			}
		}
	}

	public class RequestBase : MessageCore
	{
		public object ReplyAs;

		public RequestBase() { } // RequestType : RequestBase { }






		/// <summary>
		/// The request is handed over as T, so T should be this request's type or one it derives
		/// from; otherwise the dispatcher gets null instead of the message.
		/// </summary>
		public bool Request<T>(Action<T> replyHandler, object filter = null) where T : RequestBase
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				return Cord.Current.GetDispatcher().Request<T>(this as T, replyHandler, filter);
			}
			else
			{
				return GameSystem.Dispatcher.Request<T>(this as T, replyHandler, filter);
			}
		}
		public bool Request(object replyAs, object filter = null)
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				return Cord.Current.GetDispatcher().Request(this, replyAs, filter);
			}
			else
			{
				return GameSystem.Dispatcher.Request(this, replyAs, filter);
			}
		}





		/// <summary>
		/// The handler form goes through EnqueueRequestWithHandler and the replyAs form through
		/// EnqueueRequest, so both are held until the delay or target time.
		/// </summary>
		public void DelayedRequest<T>(float delay, Action<T> replyHandler, object filter = null) where T : RequestBase
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetDelayedQueue().EnqueueRequestWithHandler(delay, null, this, replyHandler, filter);
			}
			else
			{
				GameSystem.DelayedMessageQueue.EnqueueRequestWithHandler(delay, null, this, replyHandler, filter);
			}
		}
		public void DelayedRequest(float delay, object replayAs, object filter = null)
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetDelayedQueue().EnqueueRequest(delay, null, this, replayAs, filter);
			}
			else
			{
				GameSystem.DelayedMessageQueue.EnqueueRequest(delay, null, this, replayAs, filter);
			}
		}
		public void DelayedRequest<T>(DateTime targetTime, Action<T> replyHandler, object filter = null) where T : RequestBase
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetDelayedQueue().EnqueueRequestWithHandler(targetTime, null, this, replyHandler, filter);
			}
			else
			{
				GameSystem.DelayedMessageQueue.EnqueueRequestWithHandler(targetTime, null, this, replyHandler, filter);
			}
		}
		public void DelayedRequest(DateTime targetTime, object replyAs, object filter = null)
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetDelayedQueue().EnqueueRequest(targetTime, null, this, replyAs, filter);
			}
			else
			{
				GameSystem.DelayedMessageQueue.EnqueueRequest(targetTime, null, this, replyAs, filter);
			}
		}





		/// <summary>
		/// Sends this same request object back, so values a handler wrote into its fields, and its
		/// flag word, return together to the requester.
		/// </summary>
		public bool Reply()
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				return Cord.Current.GetDispatcher().Reply(this);
			}
			else
			{
				return GameSystem.Dispatcher.Reply(this);
			}
		}
		public void DelayedReply(float delay)
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetDelayedQueue().EnqueueReply(delay, this);
			}
			else
			{
				GameSystem.DelayedMessageQueue.EnqueueReply(delay, this);
			}
		}
		public void DelayedReply(DateTime targetTime)
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetDelayedQueue().EnqueueReply(targetTime, this);
			}
			else
			{
				GameSystem.DelayedMessageQueue.EnqueueReply(targetTime, this);
			}
		}
		public void EnqueueReply()
		{
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetQueue().EnqueueReply(null, this);
			}
			else
			{
				GameSystem.Queue.EnqueueReply(null, this);
			}
		}
	}

	public class SuccessRequestBase : RequestBase
	{
		public SuccessRequestBase() { } // SuccessRequestType : SuccessRequestBase { }

		public bool Success
		{
			get
			{
				return FlagSuccess;
			}
			set
			{
				FlagSuccess = value;
			}
		}



		/// <summary>
		/// Sets the success bit on the request before replying, so the requester reads the outcome
		/// from Success.
		/// </summary>
		public bool ReplyResult(bool success)
		{
			Success = success;
			if (FrameworkOption.CordAwareDispatch)
			{
				return Cord.Current.GetDispatcher().Reply(this);
			}
			else
			{
				return GameSystem.Dispatcher.Reply(this);
			}
		}






		public void DelayedReplyResult(bool success, float delay)
		{
			Success = success;
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetDelayedQueue().EnqueueReply(delay, this);
			}
			else
			{
				GameSystem.DelayedMessageQueue.EnqueueReply(delay, this);
			}
		}
		public void DelayedReplyResult(bool success, DateTime targetTime)
		{
			Success = success;
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetDelayedQueue().EnqueueReply(targetTime, this);
			}
			else
			{
				GameSystem.DelayedMessageQueue.EnqueueReply(targetTime, this);
			}
		}
		public void EnqueueReplyResult(bool success)
		{
			Success = success;
			if (FrameworkOption.CordAwareDispatch)
			{
				Cord.Current.GetQueue().EnqueueReply(null, this);
			}
			else
			{
				GameSystem.Queue.EnqueueReply(null, this);
			}
		}
	}

	#endregion





	#region MessageDirection

	public static class MessageDirectionUtil
	{
		/// <summary>
		/// Only ToClient and ToServer have opposites; any other value, Both included, logs a
		/// warning and returns Both.
		/// </summary>
		public static MessageDirection ToOpposite(this MessageDirection dir)
		{
			switch (dir)
			{
				case MessageDirection.ToClient: return MessageDirection.ToServer;
				case MessageDirection.ToServer: return MessageDirection.ToClient;
			}
			
			Trace.Warning("MessageDirectionUtil.ToOpposite(): No Opposite direction for Both");
			return MessageDirection.Both;
		}
		/// <summary>
		/// Bit tests, so a combined value counts for each direction whose bit it carries.
		/// </summary>
		public static bool HasToClient(this MessageDirection dir) { return (dir & MessageDirection.ToClient) != 0; }
		public static bool HasToServer(this MessageDirection dir) { return (dir & MessageDirection.ToServer) != 0; }
	}

	#endregion
}
