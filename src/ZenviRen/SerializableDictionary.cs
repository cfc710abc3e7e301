/*
 * Inspector-editable array of string key and value pairs, shown side by side in the Odin inspector
 * and copied into a lookup dictionary on first use. Each read checks whether the inner dictionary
 * is empty and fills it from ContainerList if so. Get and TryGetValue then convert the stored
 * string to the requested type with Convert.ChangeType.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen {
	[Serializable]
	public class SerializableDictionary {
		public string this[string key] => this.Dictionary[key];


		[Serializable]
		public class Container {
			[SerializeField]
			[HorizontalGroup(0.5f, 0, 0, 0), LabelWidth(40)]
			public string Key;

			[SerializeField]
			[HorizontalGroup(0.5f, 0, 0, 0), LabelWidth(40)]
			public string Value;
		}

		[SerializeField]
		[LabelText("  ")]
		public Container[] ContainerList;

		private int innerCount => this.innerDictionary.Count;

		private readonly Dictionary<string, string> innerDictionary = new Dictionary<string, string>();

		/// <summary>
		/// Laziness keys on a count of 0, so an empty ContainerList is rescanned on every access.
		/// </summary>
		private Dictionary<string, string> Dictionary => this.innerCount == 0 ? this.Initialize() : this.innerDictionary;

		public bool ContainsKey(string key) {
			return this.Dictionary.ContainsKey(key);
		}

		public int Count => this.Dictionary.Count;

		public ICollection<string> Keys => this.Dictionary.Keys;
		public ICollection<string> Values => this.Dictionary.Values;

		/// <summary>
		/// Uses Dictionary.Add, so duplicate keys in the list throw ArgumentException, and calling
		/// this again after filling throws on the first key.
		/// </summary>
		public Dictionary<string, string> Initialize() {
			foreach (var container in this.ContainerList) {
				string key = container.Key;
				string value = container.Value;

				this.innerDictionary.Add(key, value);
			}
			return this.innerDictionary;
		}

		public T Get<T>(string key) {
			if (this.innerCount == 0) {
				this.Initialize();
			}

			if (this.innerDictionary.ContainsKey(key)) {

				// Text that does not parse as T throws, e.g. "abc" as int gives FormatException.
				return (T)Convert.ChangeType(this.innerDictionary[key], typeof(T));
			} else {
				Debug.LogError($"{key}키가 없음");


				// For reference types this returns null; Convert.ChangeType throws
				// InvalidCastException when T is a value type.
				return (T)Convert.ChangeType(null, typeof(T));
			}
		}

		public bool TryGetValue<T>(string key, out T value, bool debug = false) {
			if (this.innerCount == 0) {
				this.Initialize();
			}

			if (this.innerDictionary.ContainsKey(key)) {
				value = (T)Convert.ChangeType(this.innerDictionary[key], typeof(T));
			} else {
				// A missing key returns false with default(T), logging only when debug is true.
				value = default(T);
				if (debug) {
					Debug.LogError($"{key}does not exist");
				}
				return false;
			}
			return true;
		}
	}
}
