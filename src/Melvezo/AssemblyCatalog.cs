/*
 * Indexes the types of loaded assemblies under keys registered beforehand, so later lookups by
 * name read dictionaries instead of scanning with reflection again. Callers register keys with the
 * Add methods: attribute types, base classes or interfaces, short-name prefixes and postfixes, and
 * namespace prefixes. Parse then empties every per-key map and fills it from all types of the
 * given assemblies, keyed by full name. The Find methods read those maps, and the Create methods
 * build the found type with Activator. While Forward is set, the properties and the add, find and
 * create methods delegate to it, Parse does nothing, and Clear resets only this instance; keys
 * added after Parse stay empty until the next Parse.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;



namespace Melvezo
{

	/// <summary>
	/// 타입들을 그 기능에 맞게 카탈로그화 시켜둠. 리플렉션을 최대한 피해볼려는 노력
	/// </summary>
	public class AssemblyCatalog
	{
		/// <summary>
		/// When non-null, lookups, registrations and the map properties go to this catalog instead,
		/// through its own members, so a chain of catalogs ends at one shared set of maps.
		/// </summary>
		public AssemblyCatalog Forward; // @SkipRefCheck

		/// <summary>
		/// Each accessor returns the forwarded catalog's map while Forward is set; the live
		/// dictionary is returned, so a later Parse or Clear on the owner changes what a caller
		/// holds.
		/// </summary>
		public Dictionary<Type, Dictionary<string, Type>> AttributedTypes => (Forward == null) ? attributedTypes : Forward.AttributedTypes; // @SkipRefCheck
		public Dictionary<Type, Dictionary<string, Type>> InhertedTypes => (Forward == null) ? inhertedTypes : Forward.InhertedTypes; // @SkipRefCheck
		public Dictionary<Type, Dictionary<string, Type>> ImplementedTypes => (Forward == null) ? implementedTypes : Forward.ImplementedTypes; // @SkipRefCheck
		public Dictionary<string, Dictionary<string, Type>> PrefixedTypes => (Forward == null) ? prefixedTypes : Forward.PrefixedTypes; // @SkipRefCheck
		public Dictionary<string, Dictionary<string, Type>> PostfixedTypes => (Forward == null) ? postfixedTypes : Forward.PostfixedTypes; // @SkipRefCheck
		public Dictionary<string, Dictionary<string, Type>> NamespaceTypes => (Forward == null) ? namespaceTypes : Forward.NamespaceTypes; // @SkipRefCheck

		/// <summary>
		/// First assembly of the last Parse, or null if nothing has been parsed since construction
		/// or Clear.
		/// </summary>
		public Assembly Assembly => (Forward == null) ? assemblies.FirstOrDefault() : Forward.Assembly; // @SkipRefCheck
		public List<Assembly> Assemblies => (Forward == null) ? assemblies : Forward.Assemblies; // @SkipRefCheck
		/// <summary>
		/// Read from this instance only, not through Forward; Parse leaves it unchanged while
		/// Forward is set, and Clear resets it.
		/// </summary>
		public bool IsParsed { get; private set; } = false;



		List<Assembly> assemblies = new List<Assembly>();
		/// <summary>
		/// In all six maps the inner dictionaries are keyed by the type's FullName, because that is
		/// the key AddTypeToDictionary uses, so name arguments to the matching Find methods must be
		/// full names.
		/// </summary>
		Dictionary<Type, Dictionary<string, Type>> attributedTypes = new Dictionary<Type, Dictionary<string, Type>>(); // <Attribute, <Name, Class>>
		Dictionary<Type, Dictionary<string, Type>> inhertedTypes = new Dictionary<Type, Dictionary<string, Type>>(); // <BaseType, <TypeFullname, Class>>
		Dictionary<Type, Dictionary<string, Type>> implementedTypes = new Dictionary<Type, Dictionary<string, Type>>(); // <InterfaceType, <TypeFullname, Class>>
		Dictionary<string, Dictionary<string, Type>> prefixedTypes = new Dictionary<string, Dictionary<string, Type>>(); // <Prefix, <Name, Class>>
		Dictionary<string, Dictionary<string, Type>> postfixedTypes = new Dictionary<string, Dictionary<string, Type>>(); // <Postfix, <Name, Class>>
		Dictionary<string, Dictionary<string, Type>> namespaceTypes = new Dictionary<string, Dictionary<string, Type>>(); // <Namespace, <Name, Class>>

		public void AddAttribute<T>() where T : Attribute { AddAttribute(typeof(T)); }
		/// <summary>
		/// Passing typeof(Attribute) itself throws, since IsSubclassOf is false for a type compared
		/// with itself; registering the same attribute twice keeps the existing map through TryAdd.
		/// </summary>
		public void AddAttribute(Type t)
		{
			if (Forward != null)
			{
				Forward.AddAttribute(t);
				return;
			}

			if (t.IsSubclassOf(typeof(Attribute)) == false)
			{
				throw new Exception("AssemblyCatalog.AddAttribute(): t should be attribute type: " + t.FullName);
			}

			attributedTypes.TryAdd(t, new Dictionary<string, Type>());
		}
		public void Add<T>() { Add(typeof(T)); }
		/// <summary>
		/// Interfaces go to implementedTypes and other types to inhertedTypes; Find makes the same
		/// IsInterface test, so a lookup always reads the map this call filled.
		/// </summary>
		public void Add(Type t)
		{
			if (Forward != null)
			{
				Forward.Add(t);
				return;
			}

			Dictionary<Type, Dictionary<string, Type>> dictionary = t.IsInterface ? implementedTypes : inhertedTypes;
			dictionary.TryAdd(t, new Dictionary<string, Type>());
		}

		/// <summary>
		/// Matched in DoParse against the short type name with StartsWith; the map stays empty
		/// until the next Parse.
		/// </summary>
		public void AddPrefixed(string name)
		{
			if (Forward != null)
			{
				Forward.AddPrefixed(name);
				return;
			}

			prefixedTypes.TryAdd(name, new Dictionary<string, Type>());
		}
		public void AddPostfixed(string name)
		{
			if (Forward != null)
			{
				Forward.AddPostfixed(name);
				return;
			}

			postfixedTypes.TryAdd(name, new Dictionary<string, Type>());
		}
		/// <summary>
		/// Matched by StartsWith on the namespace, so registering "Game" also collects types in
		/// "Game.UI" and in "GameTools".
		/// </summary>
		public void AddNamespace(string ns)
		{
			if (Forward != null)
			{
				Forward.AddNamespace(ns);
				return;
			}

			namespaceTypes.TryAdd(ns, new Dictionary<string, Type>());
		}



		public Type FindAttributed<T>(string name) where T : Attribute { return FindAttributed(typeof(T), name); }
		/// <summary>
		/// Returns null both when attributeType was never registered and when no parsed type has
		/// that full name.
		/// </summary>
		public Type FindAttributed(Type attributeType, string name)
		{
			if (Forward != null) return Forward.FindAttributed(attributeType, name);

			Dictionary<string, Type> dict = attributedTypes.GetOrDefault(attributeType);
			if (dict == null) { return null; }

			return dict.GetOrDefault<string, Type>(name);
		}
		/// <summary>
		/// Activator needs a public parameterless constructor and throws otherwise; the cast with
		/// as yields null when the built object is not a T.
		/// </summary>
		public T CreateAttributed<T>(Type attributeType, string name) where T : class
		{
			if (Forward != null) return Forward.CreateAttributed<T>(attributeType, name);

			Type type = FindAttributed(attributeType, name);
			if (type == null) { return null; }

			return Activator.CreateInstance(type) as T;
		}

		public Type Find<T>(string name) { return Find(typeof(T), name); }
		/// <summary>
		/// name is matched against the FullName key, so "Melvezo.Foo" is found but "Foo" is not.
		/// </summary>
		public Type Find(Type t, string name)
		{
			if (Forward != null) return Forward.Find(t, name);

			Dictionary<Type, Dictionary<string, Type>> dictionary = t.IsInterface ? implementedTypes : inhertedTypes;
			Dictionary<string, Type> dict = dictionary.GetOrDefault(t);
			if (dict == null) { return null; }

			return dict.GetOrDefault<string, Type>(name);
		}
		public IEnumerable<Type> Find<T>() { return Find(typeof(T)); }
		/// <summary>
		/// Returns null rather than an empty sequence when t was never registered, so callers must
		/// check; otherwise it returns the dictionary's live Values view, which a later Parse
		/// refills.
		/// </summary>
		public IEnumerable<Type> Find(Type t)
		{
			if (Forward != null) return Forward.Find(t);

			Dictionary<Type, Dictionary<string, Type>> dictionary = t.IsInterface ? implementedTypes : inhertedTypes;
			Dictionary<string, Type> dict = dictionary.GetOrDefault(t);
			if (dict == null) { return null; }

			return dict.Values;
		}
		public T Create<T>(string name) where T : class { return Create(typeof(T), name) as T; }
		/// <summary>
		/// Returns null when nothing is found; Create&lt;T&gt; above also gives null when the
		/// object is not a T.
		/// </summary>
		public object Create(Type type, string name)
		{
			if (Forward != null) return Forward.Create(type, name);

			Type t = Find(type, name);
			if (t == null) { return null; }

			return Activator.CreateInstance(t);
		}

		/// <summary>
		/// Walks every type collected for the prefix comparing short names, so the cost grows with
		/// the map; if two namespaces hold the same short name, the first in enumeration order
		/// wins.
		/// </summary>
		public Type FindPrefixed(string prefix, string name)
		{
			if (Forward != null) return Forward.FindPrefixed(prefix, name);

			Dictionary<string, Type> dict = prefixedTypes.GetOrDefault(prefix);
			if (dict == null) { return null; }

			// The short type name is the plain concatenation, so name is the part after the prefix:
			// prefix "Ui" with name "Menu" looks up "UiMenu".
			string typeName = prefix + name;
			return dict.Values.FirstOrDefault(t => t.Name == typeName);
		}
		public T CreatePrefixed<T>(string prefix, string name) where T : class
		{
			if (Forward != null) return Forward.CreatePrefixed<T>(prefix, name);

			Type t = FindPrefixed(prefix, name);
			if (t == null) { return null; }

			return Activator.CreateInstance(t) as T;
		}

		/// <summary>
		/// Same linear scan as FindPrefixed, with name placed before the postfix.
		/// </summary>
		public Type FindPostfixed(string name, string postfix)
		{
			if (Forward != null) return Forward.FindPostfixed(name, postfix);

			Dictionary<string, Type> dict = postfixedTypes.GetOrDefault(postfix);
			if (dict == null) { return null; }

			// The short type name is name followed by postfix, so "Menu" with "View" looks up "MenuView".
			string typeName = name + postfix;
			return dict.Values.FirstOrDefault(t => t.Name == typeName);
		}
		public T CreatePostfixed<T>(string name, string postfix) where T : class
		{
			if (Forward != null) return Forward.CreatePostfixed<T>(name, postfix);

			Type t = FindPostfixed(name, postfix);
			if (t == null) { return null; }

			return Activator.CreateInstance(t) as T;
		}

		/// <summary>
		/// ns must equal the registered key exactly, not merely start with it, and name must be the
		/// full type name.
		/// </summary>
		public Type FindNamespaced(string ns, string name)
		{
			if (Forward != null) return Forward.FindNamespaced(ns, name);

			Dictionary<string, Type> dict = namespaceTypes.GetOrDefault(ns);
			if (dict == null) { return null; }

			return dict.GetOrDefault<string, Type>(name);
		}
		public T CreateNamespaced<T>(string ns, string name) where T : class
		{
			if (Forward != null) return Forward.CreateNamespaced<T>(ns, name);

			Type t = FindNamespaced(ns, name);
			if (t == null) { return null; }

			return Activator.CreateInstance(t) as T;
		}

		/// <summary>
		/// Works only if ITagProtocol was registered with Add, which puts it in implementedTypes;
		/// abstract types are dropped, which also removes interfaces because they report
		/// IsAbstract. Zero concrete types gives null, two or more logs an error and gives null,
		/// and exactly one is instantiated.
		/// </summary>
		public ITagProtocol CreateDefaultProtocol()
		{
			if (Forward != null) return Forward.CreateDefaultProtocol();

			IEnumerable<Type> protocols = Find<ITagProtocol>();
			if (protocols == null) { return null; }

			protocols = protocols.Where(p => p.IsAbstract == false);
			int count = protocols.Count();
			if (count >= 2)
			{
				Trace.Error("AssemblyCatalog.CreateDefaultProtocol(): Multiple protocol detected: " + count);
				return null;
			}

			Type protocolType = protocols.SingleOrDefault();
			if (protocolType == null) { return null; }

			return Activator.CreateInstance(protocolType) as ITagProtocol;
		}



		/// <summary>
		/// Removes the registered keys too, not just their contents, so every Add call must be
		/// repeated before the next Parse; it does not forward and only detaches this instance from
		/// Forward.
		/// </summary>
		public void Clear()
		{
			namespaceTypes.Clear();
			prefixedTypes.Clear();
			postfixedTypes.Clear();
			implementedTypes.Clear();
			inhertedTypes.Clear();
			attributedTypes.Clear();
			assemblies.Clear();

			Forward = null;
			IsParsed = false;
		}

		public void Parse(Assembly assem)
		{
			List<Assembly> singleAssemblyList = new List<Assembly>();
			singleAssemblyList.Add(assem);
			Parse(singleAssemblyList);
		}
		/// <summary>
		/// Covers only assemblies loaded at the moment of the call; ones loaded later need another
		/// Parse.
		/// </summary>
		public void ParseAll()
		{
			Parse(AppDomain.CurrentDomain.GetAssemblies().ToList());
		}
		/// <summary>
		/// Does nothing while Forward is set. Registered keys survive, and only their inner maps
		/// are emptied, so repeated Parse calls rebuild the index with the same registrations;
		/// passing one assembly twice logs each of its types as a duplicate.
		/// </summary>
		public void Parse(List<Assembly> assems)
		{
			if (Forward != null) { return; }

			assemblies.Clear();

			foreach (var entry in attributedTypes) entry.Value.Clear();
			foreach (var entry in inhertedTypes) entry.Value.Clear();
			foreach (var entry in implementedTypes) entry.Value.Clear();
			foreach (var entry in prefixedTypes) entry.Value.Clear();
			foreach (var entry in postfixedTypes) entry.Value.Clear();
			foreach (var entry in namespaceTypes) entry.Value.Clear();

			foreach (Assembly assem in assems) DoParse(assem);

			IsParsed = true;
		}

		/// <summary>
		/// The first type stored under a full name wins; a later type with the same full name, from
		/// another assembly or from parsing the same one twice, is only logged.
		/// </summary>
		void AddTypeToDictionary(Dictionary<string, Type> dict, Type t)
		{
			if (dict.TryAdd(t.FullName, t) == false)
			{
				Trace.Warning("AssemblyCatalog.AddTypeToDictionary(): Duplicated: " + t.FullName);
			}
		}
		/// <summary>
		/// The assembly is added to the list before reading its types, so it stays in Assemblies
		/// even when the generic catch below returns with nothing indexed.
		/// </summary>
		void DoParse(Assembly assem)
		{
			assemblies.Add(assem);

			Type[] types;
			try
			{
				types = assem.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				// System.Reflection.ReflectionTypeLoadException` while `TypeLoader.LoadType`
				// nested type들의 경우 namespace까지 포함해서 타입명이 바뀌면서 타입을 가져올 수가 없을 수 있다고 함
				// https://stackoverflow.com/questions/7889228/how-to-prevent-reflectiontypeloadexception-when-calling-assembly-gettypes

				// 원래 assembly 이름 출력
				Trace.Error("Assembly Name: " + assem.FullName);
				Trace.Error("");
				Trace.Error("e.LoaderExceptions");
				// After logging each loader error, the catalog goes on with the types that did
				// load; the null entries for failed types are removed.
				Trace.Error(e.LoaderExceptions.DumpString("\n"));

				// 가져올 수 있는 것들만
				types = e.Types.Where(t => t != null).ToArray();
			}
			catch (Exception e)
			{
				// Any other failure leaves this assembly contributing no types, while the
				// remaining assemblies in Parse are still scanned.
				Trace.Exception(e);
				Trace.Error("AssemblyCatalog.DoParse(): Error in " + assem.GetName().Name + ". Remove library/temp folder and restart.");
				return;
			}

			// Do first for AOT Mode override function
			foreach (var entry in attributedTypes)
			{
				// Every registered key is tested against every type, so one assembly costs keys ×
				// types checks per category.
				foreach (Type t in types)
				{
					if (t.HasAttribute(entry.Key))
					{
						AddTypeToDictionary(entry.Value, t);
					}
				}
			}
			foreach (var entry in inhertedTypes)
			{
				foreach (Type t in types)
				{
					// IsSubclassOf is strict, so the registered base class itself is never
					// collected, only types deriving from it.
					if (t.IsSubclassOf(entry.Key))
					{
						AddTypeToDictionary(entry.Value, t);
					}
				}
			}
			foreach (var entry in implementedTypes)
			{
				foreach (Type t in types)
				{
					if (t.HasInterface(entry.Key))
					{
						AddTypeToDictionary(entry.Value, t);
					}
				}
			}
			foreach (var entry in prefixedTypes)
			{
				foreach (Type t in types)
				{
					// Compares the short Name, so types in any namespace whose names start with
					// the prefix are collected together.
					if (t.Name.StartsWith(entry.Key))
					{
						AddTypeToDictionary(entry.Value, t);
					}
				}
			}
			foreach (var entry in postfixedTypes)
			{
				foreach (Type t in types)
				{
					if (t.Name.EndsWith(entry.Key))
					{
						AddTypeToDictionary(entry.Value, t);
					}
				}
			}
			foreach (var entry in namespaceTypes)
			{
				foreach (Type t in types)
				{
					string ns = t.Namespace;
					// Types without a namespace are skipped before StartsWith is called on it.
					if (ns.IsNullOrEmpty() == false && ns.StartsWith(entry.Key))
					{
						AddTypeToDictionary(entry.Value, t);
					}
				}
			}
		}
	}
}
