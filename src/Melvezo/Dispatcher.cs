/*
 * Routes message objects to handlers grouped by the message's runtime type. Each type maps to one
 * IHandlerGroup in TypeToGroup, created lazily on first registration from a creator that
 * DispatcherRegistry supplies, and set up with the pool held in handlerPool. Handlers come either
 * from explicit delegates or from attributed methods found by reflection on a class, whose filter
 * is resolved from the attribute, the instance or the class type. Dispatch, Query, Request and
 * Reply all funnel into DoDispatch, which stamps the filter and kind onto the message and lets the
 * group invoke its handlers. DispatcherDump adds extension methods that print the registered
 * handlers per type and filter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Melvezo {
	public class Dispatcher {
		/// <summary>
		/// A receiver/message pair recorded on the debug message stack while a dispatch is running.
		/// </summary>
		public struct Item {
			public object Receiver;
			public MessageCore Message;
		}
		/// <summary>
		/// Static, so all Dispatcher instances reach their pool through this one slot; handlerPool
		/// below wraps it.
		/// </summary>
		private static TlsSlot<HandlerPool> s_pool = new TlsSlot<HandlerPool>();

		/// <summary>
		/// Invoked with the whole current message stack after each push, only when SUF_DEBUG is
		/// defined; Cleanup resets it to null.
		/// </summary>
		public Action<List<Item>> DispatchHook = null;
		/// <summary>
		/// One handler group per exact message type. It is public so DispatcherDump can read it. A
		/// message whose runtime type has no entry is not handled.
		/// </summary>
		public Dictionary<Type/*message type*/, IHandlerGroup> TypeToGroup = new Dictionary<Type, IHandlerGroup>();

		/// <summary>
		/// Thread id that DebugCheckThreadAcess records on its first call; 0 means none has been
		/// recorded yet.
		/// </summary>
		private int accessThreadId = 0;
		private TlsCached<HandlerPool> handlerPool = new TlsCached<HandlerPool>(s_pool);
		/// <summary>
		/// Per-dispatcher copies of registry lookups, so repeated lookups for the same type skip
		/// the registry's locks.
		/// </summary>
		private Dictionary<Type/*message type*/, DispatcherRegistry.ClassInfo> classInfoes = new Dictionary<Type, DispatcherRegistry.ClassInfo>();
		private Dictionary<Type/*message type*/, Func<IHandlerGroup>> handlerCreators = new Dictionary<Type, Func<IHandlerGroup>>();
		/// <summary>
		/// Dispatches in progress, innermost last; it is only maintained when SUF_DEBUG is defined
		/// because the push and pop methods are conditional.
		/// </summary>
		private List<Item> messageStack = new List<Item>();

		public Dispatcher() {
		}

		/// <summary>
		/// Calls GetOrNew on the pool before the first handler group is set up with it.
		/// </summary>
		public void Initialize() {
			handlerPool.GetOrNew();
		}

		/// <summary>
		/// Clears both caches, flushes the pool and drops every handler group, so all registrations
		/// made so far are lost. The caches refill lazily on later use.
		/// </summary>
		public void Cleanup() {
			classInfoes.Clear();
			handlerCreators.Clear();
			handlerPool.Flush();
			TypeToGroup.Clear();
			DispatchHook = null;
		}


		/// <summary>
		/// Returns false both when no handler handled the message and when no group exists for its
		/// type.
		/// </summary>
		public bool Dispatch(object receiver, MessageBase msg, object filter = null) {
			return DoDispatch(receiver, msg, filter, DispatchKind.Dispatch).IsHandled;
		}

		/// <summary>
		/// A query is sent with the plain Dispatch kind. The result is whether the handler chain
		/// was broken, not whether it was handled. RegisterMethods only accepts query handlers that
		/// return bool.
		/// </summary>
		public bool Query(object receiver, QueryBase query, object filter = null) {
			var result = DoDispatch(receiver, query, filter, DispatchKind.Dispatch);
			return result.IsChainBreaked;
		}

		/// <summary>
		/// Registers replyHandler as a one-shot Reply handler whose filter is the request object,
		/// then dispatches the request. When nothing handled the request, the reply handler is
		/// removed again, so an unanswered request leaves no handler behind.
		/// </summary>
		public bool Request<T>(T req, Action<T> replyHandler, object filter = null) where T : RequestBase {
			if (replyHandler != null)
				this.RegisterHandler<T>(replyHandler, req, HandlerPriority.Default, DispatchKind.Reply, true);
			var result = DoDispatch(null, req, filter, DispatchKind.Request);
			if (!result.IsHandled && replyHandler != null)
				this.UnregisterHandler<T>(replyHandler, req, HandlerPriority.Default, DispatchKind.Reply);
			return result.IsHandled;
		}

		/// <summary>
		/// Non-generic form of Request&lt;T&gt;. The reply delegate is registered under the
		/// request's runtime type rather than a static T, with the MultipleManaged scheme.
		/// </summary>
		public bool RequestWithHandler(RequestBase req, Delegate replyHandler, object filter = null) {
			var type = req.GetType();
			if (replyHandler != null)
				Register(type, replyHandler, req, HandlerDesc.From(HandlerPriority.Default, ChoreScheme.MultipleManaged, DispatchKind.Reply, true));
			var result = DoDispatch(null, req, filter, DispatchKind.Request);
			if (!result.IsHandled && replyHandler != null)
				Unregister(type, replyHandler, req, HandlerPriority.Default, ChoreScheme.MultipleManaged, DispatchKind.Reply);
			return result.IsHandled;
		}

		/// <summary>
		/// Registers no reply handler. It stores replyAs on the request, and Reply later uses it as
		/// the filter when it looks for Reply handlers.
		/// </summary>
		public bool Request(RequestBase req, object replyAs, object filter = null) {
			req.ReplyAs = replyAs;
			return DoDispatch(null, req, filter, DispatchKind.Request).IsHandled;
		}

		public bool Reply(RequestBase req) {
			// Reply handlers are matched by filter: ReplyAs when Request(req, replyAs) set it,
			// otherwise the request instance, which is the filter Request<T> registers under.
			var filter = req.ReplyAs ?? req;
			return DoDispatch(null, req, filter, DispatchKind.Reply).IsHandled;
		}

		public bool CancelReplyHandler<T>(T req, Action<T> replyHandler) where T : RequestBase {
			var filter = req.ReplyAs ?? req;
			// Uses the same filter rule as Reply and removes only this one handler.
			return UnregisterHandler<T>(replyHandler, filter, HandlerPriority.Default, DispatchKind.Reply);
		}

		public bool CancelReplyHandlers<T>(T req) where T : RequestBase {
			var filter = req.ReplyAs ?? req;
			// Looks up the group by the static type T, not by the request's runtime type. Every
			// reply handler under that filter is removed; the result is false when no group exists
			// for T.
			var group = TypeToGroup.GetOrDefault(typeof(T));
			return group != null && group.UnregisterAllByFilter(filter);
		}


		public bool Register(Type type, Delegate handler, object filter, HandlerPriority priority = HandlerPriority.Default, ChoreScheme scheme = ChoreScheme.MultipleManaged, DispatchKind kind = DispatchKind.Dispatch, bool once = false) {
			// Builds a HandlerDesc from the loose arguments; the desc overloads below pass one
			// through unchanged.
			return DoRegister(type, handler, filter, HandlerDesc.From(priority, scheme, kind, once));
		}

		public bool Register(Type type, Delegate handler, object filter, HandlerDesc desc) {
			return DoRegister(type, handler, filter, desc);
		}

		public bool RegisterHandler<T>(Action<T> handler, object filter = null, HandlerPriority priority = HandlerPriority.Default, DispatchKind kind = DispatchKind.Dispatch, bool once = false) {
			// Plain Action handler. The scheme is fixed to MultipleManaged.
			return DoRegister(typeof(T), handler, filter, HandlerDesc.From(priority, ChoreScheme.MultipleManaged, kind, once));
		}

		public bool RegisterHandler<T>(Action<T> handler, object filter, HandlerDesc desc) {
			return DoRegister(typeof(T), handler, filter, desc);
		}

		public bool RegisterChainHandler<T>(Func<T, bool> handler, object filter = null, HandlerPriority priority = HandlerPriority.Default, DispatchKind kind = DispatchKind.Dispatch, bool once = false) {
			// Chain handler: the group receives the bool it returns (see Query).
			return DoRegister(typeof(T), handler, filter, HandlerDesc.From(priority, ChoreScheme.MultipleManaged, kind, once));
		}

		public bool RegisterChainHandler<T>(Func<T, bool> handler, object filter, HandlerDesc desc) {
			return DoRegister(typeof(T), handler, filter, desc);
		}

		public bool RegisterChoreHandler<T>(Func<T, IEnumerator> handler, object filter = null, HandlerPriority priority = HandlerPriority.Default, ChoreScheme scheme = ChoreScheme.MultipleManaged, DispatchKind kind = DispatchKind.Dispatch, bool once = false) {
			// Chore handler returning an IEnumerator. Among the typed overloads, only these let a
			// caller choose a ChoreScheme other than MultipleManaged.
			return DoRegister(typeof(T), handler, filter, HandlerDesc.From(priority, scheme, kind, once));
		}

		public bool RegisterChoreHandler<T>(Func<T, IEnumerator> handler, object filter, HandlerDesc desc) {
			return DoRegister(typeof(T), handler, filter, desc);
		}

		public bool Register(object obj, MethodInfo methodInfo, object filter, int priority = 3000, ChoreScheme scheme = ChoreScheme.MultipleManaged, DispatchKind kind = DispatchKind.Dispatch, bool once = false) {
			// The priority here is a raw int, with 3000 as its default. The group is looked up
			// under obj.GetType(). CreateHandler yields null for a method that does not take
			// exactly one parameter, or whose return type is not bool, IEnumerator or void; that
			// null is passed on to the group.
			var desc = HandlerDesc.From(priority, scheme, kind, once);
			return DoRegister(obj.GetType(), DispatcherRegistry.CreateHandler(obj, methodInfo), filter, desc);
		}

		public void RegisterMethods(object obj, object overrideFilter = null, bool isLocal = false) {
			// Registers the attributed instance methods of obj's runtime type and its base
			// classes, bound to obj.
			RegisterMethods(obj, obj.GetType(), overrideFilter, isLocal);
		}

		public void RegisterMethods<T>(object overrideFilter = null, bool isLocal = false) {
			// Passing a null object selects only static methods; the Type overload below does the
			// same.
			RegisterMethods(null, typeof(T), overrideFilter, isLocal);
		}

		public void RegisterMethods(Type type, object overrideFilter = null, bool isLocal = false) {
			RegisterMethods(null, type, overrideFilter, isLocal);
		}

		public bool Unregister(Type type, Delegate handler, object filter, HandlerPriority priority = HandlerPriority.Default, ChoreScheme scheme = ChoreScheme.MultipleManaged, DispatchKind kind = DispatchKind.Dispatch) {
			// The delegate is wrapped in a DelegateInfo and passed to the group with the filter,
			// priority, scheme and kind; once is always passed as false.
			return DoUnregister(type, new DelegateInfo(handler), filter, HandlerDesc.From(priority, scheme, kind, false));
		}

		public bool Unregister(Type type, Delegate handler, object filter, HandlerDesc desc) {
			return DoUnregister(type, new DelegateInfo(handler), filter, desc);
		}

		public bool UnregisterHandler<T>(Action<T> handler, object filter = null, HandlerPriority priority = HandlerPriority.Default, DispatchKind kind = DispatchKind.Dispatch) {
			return DoUnregister(typeof(T), new DelegateInfo(handler), filter, HandlerDesc.From(priority, ChoreScheme.MultipleManaged, kind, false));
		}

		public bool UnregisterHandler<T>(Action<T> handler, object filter, HandlerDesc desc) {
			return DoUnregister(typeof(T), new DelegateInfo(handler), filter, desc);
		}

		public bool UnregisterChainHandler<T>(Func<T, bool> handler, object filter = null, HandlerPriority priority = HandlerPriority.Default, DispatchKind kind = DispatchKind.Dispatch) {
			return DoUnregister(typeof(T), new DelegateInfo(handler), filter, HandlerDesc.From(priority, ChoreScheme.MultipleManaged, kind, false));
		}

		public bool UnregisterChainHandler<T>(Func<T, bool> handler, object filter, HandlerDesc desc) {
			return DoUnregister(typeof(T), new DelegateInfo(handler), filter, desc);
		}

		public bool UnregisterChoreHandler<T>(Func<T, IEnumerator> handler, object filter = null, HandlerPriority priority = HandlerPriority.Default, ChoreScheme scheme = ChoreScheme.MultipleManaged, DispatchKind kind = DispatchKind.Dispatch) {
			return DoUnregister(typeof(T), new DelegateInfo(handler), filter, HandlerDesc.From(priority, scheme, kind, false));
		}

		public bool UnregisterChoreHandler<T>(Func<T, IEnumerator> handler, object filter, HandlerDesc desc) {
			return DoUnregister(typeof(T), new DelegateInfo(handler), filter, desc);
		}

		public bool Unregister(object obj, MethodInfo methodInfo, object filter, int priority = 3000, ChoreScheme scheme = ChoreScheme.MultipleManaged, DispatchKind kind = DispatchKind.Dispatch) {
			var desc = HandlerDesc.From(priority, scheme, kind, false);
			// Looked up under obj.GetType(), the same key that the MethodInfo overload of Register
			// uses.
			return DoUnregister(obj.GetType(), new DelegateInfo(obj, methodInfo), filter, desc);
		}

		public void UnregisterMethods(object obj, object overrideFilter = null, bool isLocal = false) {
			// Uses the same method selection and filter resolution as RegisterMethods. A handler
			// is found under the filter it was registered with only if overrideFilter and isLocal
			// are the same as at registration.
			UnregisterMethods(obj, obj.GetType(), overrideFilter, isLocal);
		}

		public void UnregisterMethods<T>(object overrideFilter = null, bool isLocal = false) {
			UnregisterMethods(null, typeof(T), overrideFilter, isLocal);
		}

		public void UnregisterMethods(Type type, object overrideFilter = null, bool isLocal = false) {
			UnregisterMethods(null, type, overrideFilter, isLocal);
		}

		/// <summary>
		/// Writes the filter and kind into the message itself, so every dispatch changes msg. Only
		/// the group for the exact runtime type is consulted here. With no group, the default
		/// HandleResult is returned.
		/// </summary>
		HandleResult DoDispatch(object receiver, MessageCore msg, object filter, DispatchKind kind) {
			if (msg == null)
				return HandleResult.NotHandled;

			msg.Filter = filter;
			msg.FlagKind = kind;
			DebugPushStack(receiver, msg);
			var result = new HandleResult();
			var type = msg.GetType();
			var group = TypeToGroup.GetOrDefault(type);
			if (group != null)
				result = group.Handle(receiver, msg);
			DebugPopStack();
			return result;
		}

		[Conditional("SUF_DEBUG")]
		void DebugPushStack(object receiver, MessageCore msg) {
			var item = new Item();
			item.Receiver = receiver;
			item.Message = msg;
			this.messageStack.Add(item);

			if(DispatchHook!= null)
				DispatchHook.Invoke(this.messageStack);
		}

		[Conditional("SUF_DEBUG")]
		void DebugPopStack() {
			// Pops the entry added by DebugPushStack; DoDispatch always calls the two as a pair
			// around the group call.
			this.messageStack.RemoveLast();
		}

		[Conditional("SUF_DEBUG")]
		void DebugCheckThreadAcess() {
			// Binds the dispatcher to the first thread that calls this and throws when a different
			// thread calls it later.
			if (accessThreadId == 0)
				accessThreadId = Thread.CurrentThread.ManagedThreadId;
			else if (accessThreadId != Thread.CurrentThread.ManagedThreadId) {
				throw new Exception("Multiple threads accessed same dispatcher: " +
									accessThreadId + " / " +
									Thread.CurrentThread.ManagedThreadId);
			}
		}

		bool DoRegister(Type type, Delegate handler, object filter, HandlerDesc desc) {
			// Creates the group for a type on its first registration; the group's own Register
			// result is returned unchanged.
			var group = TypeToGroup.GetOrDefault(type);
			if (group == null) {
				group = CreateHandlerGroup(type);
				TypeToGroup.Add(type, group);
			}
			return group.Register(handler, filter, desc);
		}

		bool IsRegistered(Type type, Delegate handler, object filter, HandlerDesc desc) {
			// RegisterMethods uses this so that a static handler is not added twice.
			var group = TypeToGroup.GetOrDefault(type);
			if (group == null)
				return false;
			return group.IsRegistered(handler, filter, desc);
		}

		IHandlerGroup CreateHandlerGroup(Type t) {
			// Cache held per instance in front of the registry's locked cache. Each new group is
			// set up with this dispatcher's pool.
			var creator = handlerCreators.GetOrDefault(t);
			if (creator == null) {
				creator = DispatcherRegistry.GetHandlerGroupCreator(t);
				handlerCreators.Add(t, creator);
			}
			var ret = creator();
			ret.Setup((HandlerPool)this.handlerPool);
			return ret;
		}

		bool DoUnregister(Type type, DelegateInfo dgInfo, object filter, HandlerDesc desc) {
			// Returns false when no group exists for the type. A group that has been emptied stays
			// in TypeToGroup.
			var group = TypeToGroup.GetOrDefault(type);
			if (group == null)
				return false;
			var ret = group.Unregister(dgInfo, filter, desc);
			return ret;
		}

		DispatcherRegistry.ClassInfo GetClassInfo(Type t) {
			var info = classInfoes.GetOrDefault(t);
			if (info == null) {
				info = DispatcherRegistry.GetClassInfo(t);
				classInfoes.Add(t, info);
			}
			return info;
		}

		void RegisterMethods(object obj, Type type, object overrideFilter, bool isLocal) {
			// A null obj means static registration. Only static methods are taken then; with an
			// instance, only instance methods are taken.
			bool isStatic = obj == null;
			var info = GetClassInfo(type);
			for (int i = 0; i < info.Handlers.Count; ++i) {
				var handler = info.Handlers[i];
				if (isStatic != handler.MethodInfo.IsStatic)
					continue;
				// Local handlers are registered only by calls that pass isLocal true, and the
				// others only by calls that pass false.
				if (handler.Attribute.Local != isLocal)
					continue;
				// A query handler that does not return bool is logged and skipped.
				if (handler.MessageType.IsSubclassOf(typeof(QueryBase))) {
					if ((handler.MethodInfo.ReturnType != typeof(bool))) {
						Debug.LogError("Dispatcher.RegisterMethods(): Query Handler should be return bool: " + handler.MethodInfo.DumpString());
						continue;
					}
				}
				// Only a warning; the handler is still registered.
				if (handler.Attribute.Desc.Scheme != ChoreScheme.MultipleManaged) {
					if (handler.MethodInfo.ReturnType != typeof(IEnumerator))
						Debug.LogWarning("Dispatcher.RegisterMethods(): ChoreScheme assigned to Non-Chore handler: " + handler.MethodInfo.DumpString());
				}

				// Builds a Func or Action delegate typed by the parsed message type. It is null
				// when the return type is not bool, IEnumerator or void, or when binding fails.
				var del = DispatcherRegistry.CreateHandler(obj, handler.MethodInfo, handler.MessageType);
				if (del == null) {
					if (handler.MethodInfo.ReturnType == typeof(IEnumerable))
						Debug.LogError("Dispatcher.RegisterMethods(): Signature Invalid. Return type should be IEnumerator: " + handler.MethodInfo.DumpString());
					else
						Debug.LogError("Dispatcher.RegisterMethods(): Signature Invalid: " + handler.MethodInfo.DumpString());
					continue;
				}

				var isReply = handler.Attribute.Desc.Kind == DispatchKind.Reply;

				// Filter precedence, lowest first: the attribute's Filter; for Reply handlers
				// without one, the instance or, for statics, the class type; HasThisFilter forces
				// that same choice; HasOverrideFilter forces the caller's overrideFilter, even
				// when it is null. Example: a static Reply handler with no filter on class C gets
				// typeof(C).
				var filter = handler.Attribute.Filter;
				if (isReply && filter == null)
					filter = obj ?? info.Type;

				if (handler.Attribute.HasThisFilter)
					filter = obj ?? info.Type;
				if (handler.Attribute.HasOverrideFilter)
					filter = overrideFilter;

				// Static method will be registered only if it's not registered before.
				if (isStatic && IsRegistered(handler.MessageType, del, filter, handler.Attribute.Desc))
					continue;

				// A failure is logged and the loop carries on with the next method.
				if (!DoRegister(handler.MessageType, del, filter, handler.Attribute.Desc))
					Debug.LogError("Dispatcher.RegisterMethods(): Register Failed: " + handler.MethodInfo.DumpString());

				if (handler.Attribute.Desc.Debug)
					Debug.Log("Dispatcher.RegisterMethods(): Registered: " + handler.MethodInfo.DumpString() + " / " + handler.Attribute.Desc.Priority);
			}
		}

		void UnregisterMethods(object obj, Type type, object overrideFilter, bool isLocal = false) {
			// Takes the same branches as RegisterMethods. The bad-query check skips silently here,
			// so a method that was never registered is never looked for.
			bool isStatic = obj == null;
			var info = GetClassInfo(type);
			if (info == null) {
				Debug.LogError("Dispatcher.UnregisterMethods(): This type have never registered: " + type);
				return;
			}
			for (int i = 0; i < info.Handlers.Count; ++i) {
				var handler = info.Handlers[i];
				if (isStatic != handler.MethodInfo.IsStatic)
					continue;
				if (handler.Attribute.Local != isLocal)
					continue;
				if (handler.MessageType.IsSubclassOf(typeof(QueryBase))) {
					if ((handler.MethodInfo.ReturnType != typeof(bool))) {
						continue;
					}
				}
				var isReply = handler.Attribute.Desc.Kind == DispatchKind.Reply;

				var filter = handler.Attribute.Filter;
				if (isReply && filter == null)
					filter = obj ?? info.Type;

				if (handler.Attribute.HasThisFilter)
					filter = obj ?? info.Type;
				if (handler.Attribute.HasOverrideFilter)
					filter = overrideFilter;

				// Matches by target and method rather than by a delegate instance, because the
				// delegate created at registration is not kept.
				var dgInfo = new DelegateInfo(obj, handler.MethodInfo);
				if (!DoUnregister(handler.MessageType, dgInfo, filter, handler.Attribute.Desc))
					Debug.LogError("Dispatcher.UnregisterMethods(): Unregister Failed: " + handler.MethodInfo.DumpString());
			}
		}
	} // Dispatcher


	/// <summary>
	/// Debug text output for a dispatcher's registered handlers.
	/// </summary>
	public static class DispatcherDump {
		/// <summary>
		/// Prints the handlers under one filter at indent 2.
		/// </summary>
		public static string DumpHandler(this Dispatcher d, Type type, object filter) {
			var sb = new System.Text.StringBuilder();
			sb.AppendFormat("Dispatcher.DumpHandler(): Type: {0}\n", type.FullName);
			var group = d.TypeToGroup.GetOrDefault(type);
			if (group != null)
				group.Dump(sb, 2, filter);
			else
				sb.Indent(2).AppendLine("No Handlers at all");
			return sb.ToString();
		}

		/// <summary>
		/// Prints every filter of the type, starting at indent 0.
		/// </summary>
		public static string DumpHandler(this Dispatcher d, Type type) {
			var sb = new System.Text.StringBuilder();
			sb.AppendFormat("Dispatcher.DumpHandler(): Type: {0}\n", type.FullName);
			var group = d.TypeToGroup.GetOrDefault(type);
			if (group != null)
				group.Dump(sb, 0);
			else
				sb.Indent(2).AppendLine("No Handlers at all");
			return sb.ToString();
		}

		/// <summary>
		/// Prints all groups, each one under a "Type:" line.
		/// </summary>
		public static string DumpHandler(this Dispatcher d) {
			var sb = new System.Text.StringBuilder();
			sb.AppendFormat("Dispatcher.DumpHandler(): TypeCount: {0}\n", d.TypeToGroup.Count);
			foreach (var pair in d.TypeToGroup) {
				sb.AppendLine("Type: " + pair.Key);
				var group = pair.Value;
				group.Dump(sb, 2);
			}
			return sb.ToString();
		}

		static void Dump(this IHandlerGroup group, System.Text.StringBuilder sb, int indent, object filter) {
			// A null list from the group is reported as zero handlers.
			var list = group.GetHandlerList(filter);
			if (list == null) {
				sb.Indent(indent).AppendFormat("Filter: {0}, HandlerCount: 0\n", filter ?? "null");
				return;
			}
			sb.Indent(indent).AppendFormat("Filter: {0}, HandlerCount: {1}\n", filter ?? "null", list.Count);
			foreach (var handler in list) {
				sb.Indent(indent + 2).AppendLine(handler.Dump());
			}
		}

		static void Dump(this IHandlerGroup group, System.Text.StringBuilder sb, int indent) {
			var filters = group.Filters;
			// The count is one more than Filters because the null filter is printed separately at
			// the end.
			sb.Indent(indent).AppendLine("FilterCount: " + (filters.Count + 1));
			foreach (var filter in filters) {
				group.Dump(sb, indent, filter);
			}
			group.Dump(sb, indent, null);
		}
	} // static class DispatcherDump
}
