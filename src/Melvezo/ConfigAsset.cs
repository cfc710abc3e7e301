/*
 * A ScriptableObject holding string key/value entries kept in ascending key order, which it can
 * export as a text file with one "key=value" line per entry. New keys go through AddSorted so the
 * list stays ordered, and Rename removes and reinserts an entry for the same reason. Lookups are
 * linear scans by exact key. Edits made through these methods mark the asset dirty.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;

using UnityEngine;

namespace Melvezo
{
    public class ConfigAsset : ScriptableObject
    {
        /// <summary>
        /// One entry in the list. The two-argument constructor sets Overload to true.
        /// </summary>
        [System.Serializable]
        public class KeyValue
        {
            public string	Key;
            public string   Value;
            public bool     Overload;

            public KeyValue(string key, string value)
            {
                Key = key;
                Value = value;
                Overload = true;
            }
        }

        public List<KeyValue> KeyValues = new List<KeyValue>();

        /// <summary>
        /// Returns true only when the key is new. An existing key has its whole entry replaced,
        /// including Overload. The asset is marked dirty before the lookup, so even a replace
        /// counts as a change.
        /// </summary>
        public bool Add(KeyValue kv)
        {
            EditorUtilityAccess.SetDirty(this);

            // 덮어씌우기
            int index = KeyValues.FindIndex(e => e.Key == kv.Key);

            if (index != -1)
            {
                // The replacement has the same key, so putting it in the same slot keeps the
                // order.
                KeyValues[index] = kv;
                return false;
            }

            // 신규
            AddSorted(kv);

            return true;
        }

        public bool Add(string key, string value)
        {
            return Add(new KeyValue(key, value));
        }

        /// <summary>
        /// Uses the same exact, linear key match as the other lookups.
        /// </summary>
        public bool Contain(string key)
        {
            return KeyValues.FindIndex(e =>
            {
                return e.Key == key;
            }) != -1;
        }

        /// <summary>
        /// Fails without any change if the key is missing or newKey is already taken, so keys stay
        /// unique.
        /// </summary>
        public bool Rename(string key, string newKey)
        {
            int index = KeyValues.FindIndex(e =>
            {
                return e.Key == key;
            });

            if (index == -1)
            {
                return false;
            }

            int exist = KeyValues.FindIndex(e =>
            {
                return e.Key == newKey;
            });

            if (exist != -1)
            {
                return false;
            }

            var target = KeyValues[index];

            target.Key = newKey;

            // The entry is removed and reinserted because its new key may sort elsewhere. For
            // example, with keys a,c,d, renaming c to e gives a,d,e.
            KeyValues.RemoveAt(index);

            AddSorted(target);

            EditorUtilityAccess.SetDirty(this);

            return true;
        }

        /// <summary>
        /// Returns null for a missing key, so a caller can't tell that apart from an entry whose
        /// stored Value is null.
        /// </summary>
        public string Get(string key)
        {
            KeyValue target = KeyValues.Find(e =>
            {
                return e.Key == key;
            });

            if (target == null)
            {
                return null;
            }

            return target.Value;
        }

        public bool Set(string key, string value)
        {
            KeyValue target = KeyValues.Find(e =>
            {
                return e.Key == key;
            });

            if (target == null)
            {
                return false;
            }

            target.Value = value;

            EditorUtilityAccess.SetDirty(this);

            return true;
        }

        /// <summary>
        /// A missing key reads as false, the same as an entry with Overload turned off.
        /// </summary>
        public bool GetOverload(string key)
        {
            KeyValue target = KeyValues.Find(e =>
            {
                return e.Key == key;
            });

            if (target == null)
            {
                return false;
            }

            return target.Overload;
        }

        public bool SetOverload(string key, bool value)
        {
            KeyValue target = KeyValues.Find(e =>
            {
                return e.Key == key;
            });

            if (target == null)
            {
                return false;
            }

            target.Overload = value;

            EditorUtilityAccess.SetDirty(this);

            return true;
        }

        public bool Remove(string key)
        {
            int index = KeyValues.FindIndex(e =>
            {
                return e.Key == key;
            });

            if (index != -1)
            {
                KeyValues.RemoveAt(index);

                EditorUtilityAccess.SetDirty(this);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes a header line with the asset name, then one Key=Value line per entry in list
        /// order. Overload is not written. Keys and values go out as-is, so a '=' or a line break
        /// inside them is not escaped. The result is always true, and an exception from the write
        /// passes to the caller.
        /// </summary>
        public bool SaveTo(string path)
        {
            var sb = new StringBuilder();

            sb.AppendFormat("#### Generated from {0} ####", name);
            sb.AppendLine();

            for (int i = 0; i < KeyValues.Count; ++i)
            {
                KeyValue kv = KeyValues[i];

                sb.Append(kv.Key);
                sb.Append('=');
                sb.Append(kv.Value);
                sb.AppendLine();
            }

            System.IO.File.WriteAllText(path, sb.ToString());

            return true;
        }

        /// <summary>
        /// Assumes the list is already sorted. Inserts before the first key that compares greater,
        /// using culture-sensitive string.CompareTo, and appends when there is none. For example,
        /// inserting c into b,d finds d at index 1, giving b,c,d.
        /// </summary>
        private void AddSorted(KeyValue kv)
        {
            int index = KeyValues.FindIndex(e => e.Key.CompareTo(kv.Key) > 0);

            if (index == -1)
            {
                KeyValues.Add(kv);

                return;
            }

            KeyValues.Insert(index, kv);
        }
    }
}
