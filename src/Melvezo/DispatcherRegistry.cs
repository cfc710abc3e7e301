/*
 * Builds and caches, for all dispatchers, reflection data on which methods of a class handle which
 * message types, and factories that create the HandlerGroup<T> for a message type. Each static
 * cache has its own lock: the public getters take it, and the private helpers run under it. Class
 * info is built recursively. A class starts with its base class's handlers, then adds the methods
 * it declares, and an override replaces the entry of the virtual method it overrides.
 * CreateHandler turns a MethodInfo into a Func or Action delegate typed by the message parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Melvezo {
	public class DispatcherRegistry {
		/// <summary>
		/// One attributed method, with its single message parameter type and its attribute.
		/// </summary>
		public class HandlerInfo {
			public MethodInfo MethodInfo;
			public Type MessageType;
			public HandlerAttribute Attribute;
		}

		/// <summary>
		/// Handlers holds the inherited entries followed by those declared on Type.
		/// </summary>
		public class ClassInfo {
			public Type Type;
			public Type ParentType;
			public List<HandlerInfo> Handlers = new List<HandlerInfo>();
		}

		static object classLockObj = new object();
		static Dictionary<Type, ClassInfo> classInfoes = new Dictionary<Type, ClassInfo>();
		static object creatorLockObj = new object();
		static Dictionary<Type, Func<IHandlerGroup>> groupCreators = new Dictionary<Type, Func<IHandlerGroup>>();

		public DispatcherRegistry() {
		}

		public static void Initialize() {
		}

		public static void Cleanup() {
			lock (classLockObj) {
				classInfoes.Clear();
			}
			lock (creatorLockObj) {
				groupCreators.Clear();
			}
		}

		public static ClassInfo GetClassInfo(Type t) {
			lock (classLockObj) {
				return GetOrCreateClassInfo(t);
			}
		}

		public static Func<IHandlerGroup> GetHandlerGroupCreator(Type t) {
			lock (creatorLockObj) {
				return DoGetHandlerGroupCreator(t);
			}
		}

		/// <summary>
		/// Registers a creator that calls the HandlerGroup&lt;T&gt; constructor directly, so later
		/// lookups for T skip the reflection path in DoGetHandlerGroupCreator. A creator already in
		/// the cache is kept.
		/// </summary>
		public static void Prepare<T>() where T : MessageBase {
			lock (creatorLockObj) {
				var type = typeof(T);
				var creator = groupCreators.GetOrDefault(type);
				if (creator == null) {
					creator = () => new HandlerGroup<T>();
					groupCreators.Add(type, creator);
				}
			}
			HandlerTypeStorage.Prepare<T>();
		}

		/// <summary>
		/// Takes the message type from the single parameter; any other parameter count gives null.
		/// </summary>
		public static Delegate CreateHandler(object obj, MethodInfo methodInfo) {
			var paramInfos = methodInfo.GetParameters();
			if (paramInfos.Length != 1)
				return null;
			var msgType = paramInfos[0].ParameterType;
			return CreateHandler(obj, methodInfo, msgType);
		}

		/// <summary>
		/// Chooses Func&lt;msg,bool&gt;, Func&lt;msg,IEnumerator&gt; or Action&lt;msg&gt; by return
		/// type; a null obj binds a static method. With throwOnBindFailure false, CreateDelegate
		/// returns null instead of throwing. Any other return type also gives null.
		/// </summary>
		public static Delegate CreateHandler(object obj, MethodInfo methodInfo, Type msgType) {
			var retType = methodInfo.ReturnType;
			if (retType == typeof(bool)) {
				var delType = (typeof(Func<,>)).MakeGenericType(msgType, typeof(bool));
				return (obj == null) ? Delegate.CreateDelegate(delType, methodInfo, false) : Delegate.CreateDelegate(delType, obj, methodInfo, false);
			}
			else if (methodInfo.ReturnType == typeof(IEnumerator)) {
				var delType = (typeof(Func<,>)).MakeGenericType(msgType, typeof(IEnumerator));
				return (obj == null) ? Delegate.CreateDelegate(delType, methodInfo, false) : Delegate.CreateDelegate(delType, obj, methodInfo, false);
			}
			else if (methodInfo.ReturnType == typeof(void)) {
				var delType = (typeof(Action<>)).MakeGenericType(msgType);
				return (obj == null) ? Delegate.CreateDelegate(delType, methodInfo, false) : Delegate.CreateDelegate(delType, obj, methodInfo, false);
			}
			return null;
		}

		/// <summary>
		/// The caller must already hold classLockObj.
		/// </summary>
		static ClassInfo GetOrCreateClassInfo(Type t) {
			var info = classInfoes.GetOrDefault(t);
			if (info == null)
				info = CreateClassInfo(t);
			return info;
		}

		/// <summary>
		/// Recurses up the base chain until object, so each ancestor is cached first. The new entry
		/// copies its parent's list, then inspects only the methods declared on this type.
		/// </summary>
		static ClassInfo CreateClassInfo(Type type) {
			var parentType = type.BaseType;
			var parentInfo = (parentType == typeof(object)) ? null : GetOrCreateClassInfo(parentType);
			var info = new ClassInfo();
			info.Type = type;
			info.ParentType = parentType;
			if (parentInfo != null)
				info.Handlers.AddRange(parentInfo.Handlers);
			InspectHandler(info);
			classInfoes.Add(info.Type, info);
			return info;
		}

		static void InspectHandler(ClassInfo classInfo) {
			// DeclaredOnly, because inherited handlers have already been copied from the parent's
			// info.
			var methods = classInfo.Type.GetMethods(BindingFlags.NonPublic |
													 BindingFlags.Public |
													 BindingFlags.Instance |
													 BindingFlags.Static |
													 BindingFlags.DeclaredOnly);
			foreach (var method in methods) {
				var handlerAttr = method.GetAttribute<HandlerAttribute>(true);
				if (handlerAttr == null)
					continue;
				// Methods that also carry FSMAttribute are skipped even though they have a
				// HandlerAttribute.
				var fsmAttr = method.GetAttribute<FSMAttribute>(false);
				if (fsmAttr != null)
					continue;
				var msgType = ParseMessageType(method, handlerAttr);
				if (msgType == null)
					continue;
				var info = new HandlerInfo();
				info.MethodInfo = method;
				info.Attribute = handlerAttr;
				info.MessageType = msgType;
				AddHandler(classInfo, info);
			}
		}

		static void AddHandler(ClassInfo classInfo, HandlerInfo newHandler) {
			// A virtual method replaces the first entry that shares its base definition, so an
			// override and its base method are listed once between them. Non-virtual methods are
			// always appended.
			if (newHandler.MethodInfo.IsVirtual) {
				for (int i = 0; i < classInfo.Handlers.Count; ++i) {
					var handler = classInfo.Handlers[i];
					if (handler.MethodInfo.GetBaseDefinition() == newHandler.MethodInfo.GetBaseDefinition()) {
						classInfo.Handlers.RemoveAt(i);
						break;
					}
				}
			}
			classInfo.Handlers.Add(newHandler);
		}

		/// <summary>
		/// Requires exactly one parameter derived from MessageCore, and RequestBase for Request or
		/// Reply handlers; any failure is logged and gives null.
		/// </summary>
		static Type ParseMessageType(MethodInfo methodInfo, HandlerAttribute attr) {
			var paramInfos = methodInfo.GetParameters();
			if (paramInfos.Length != 1) {
				Debug.LogError("Dispatcher.ParseMessageType(): Only 1 Parameter Required: " + methodInfo.DumpString());
				return null;
			}
			var msgType = paramInfos[0].ParameterType;
			if (!msgType.IsSubclassOf(typeof(MessageCore))) {
				Debug.LogError("Dispatcher.ParseMessageType(): All Messages should be inherited from MessageCore: " + methodInfo.DumpString());
				return null;
			}
			if (attr.Desc.Kind == DispatchKind.Request || attr.Desc.Kind == DispatchKind.Reply) {
				if (!msgType.IsSubclassOf(typeof(RequestBase))) {
					Debug.LogError("Dispatcher.ParseMessageType(): Request/Reply requires RequestBase type: " + methodInfo.DumpString());
					return null;
				}
			}
			return msgType;
		}

		/// <summary>
		/// Reflection fallback for a type that Prepare did not cover: HandlerGroup&lt;t&gt;'s
		/// parameterless constructor is looked up once, and a creator that invokes it is cached per
		/// type.
		/// </summary>
		static Func<IHandlerGroup> DoGetHandlerGroupCreator(Type t) {
			var creator = groupCreators.GetOrDefault(t);

			if (creator==null) {
				var groupType = typeof(HandlerGroup<>).MakeGenericType(t);
				var ctor = groupType.GetConstructor(TypeEx.ZERO_TYPE_ARRAY);
				creator = () => {
					var g = (ctor.Invoke(null) as IHandlerGroup);
					return g;
				};
				groupCreators.Add(t, creator);
			}

			return creator;
		}
	} // class DispatcherRegistry
}
