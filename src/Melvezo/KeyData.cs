using System.Collections.Generic;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// 키와 값을 처리하는 클래스. 텍스트 테이블 등으로 정의된 리소스의 데이터를 사용하도록 한다. 
    /// </summary>
    [System.Serializable]
    public
    class KeyData
    {
        /// <summary>
        /// Instance 이름
        /// </summary>
        public string       IsntanceName;
        /// <summary>
        /// Prefab 이름
        /// </summary>
        public string       PrefabName;
        /// <summary>
        /// Key / Value 컬렉션
        /// </summary>
        public List<KeyValue>   KeyValues = new List<KeyValue>();

        /// <summary>
        /// KeyValue 클래스.
        /// </summary>
        [System.Serializable]
        public
        class KeyValue
        {
            public string	Key;
            public string   Value;
        }

        /// <summary>
        /// One shared probe is reused for every binary search across all KeyData instances, so
        /// lookups must not run concurrently.
        /// </summary>
        static KeyValue                     bsKv = new KeyValue();
        /// <summary>
        /// string.Compare here is culture-sensitive. Sorting and searching must use this same
        /// comparer, or BinarySearch results are wrong.
        /// </summary>
        static IComparer<KeyValue>          comparer = new Comparer();

		/// <summary>
		/// Key를 추가한다.
		/// </summary>
		public
		bool	AddKey(string key)
        {
            // Duplicate keys are refused, and a new key starts with a null Value.
            var pair = FindKeyValue(key);
            if (pair != null)
                return false;

            pair = new KeyValue();
            pair.Key = key;
            KeyValues.Add(pair);
            // The list is re-sorted after each add so the binary search stays valid, which means
            // every add costs a full sort.
            KeyValues.Sort(comparer);

            return true;
        }

        /// <summary>
        /// 테그 형식의 Key를 추가한다.
        /// </summary>
        public
            bool
        AddTagKey(string key, string value)
        {
			// Tag keys always start with '#', so "hp" becomes "#hp". An existing tag key has its
			// value overwritten, and false is returned.
			if (!key.StartsWith("#"))
				key = '#' + key;
            var pair = FindKeyValue(key);
            if (pair != null)
            {
                pair.Value = value;
                return false;
            }

            pair = new KeyValue();
            pair.Key = key;
            pair.Value = value;
            KeyValues.Add(pair);
            KeyValues.Sort(comparer);

            return true;
        }

        /// <summary>
        /// KeyData에 지정된 key가 있는지 검색하여 돌려준다.
        /// </summary>
        /// <returns>key에 해당하는 value 또는 null(없는 경우)</returns>
        public
        string	Find(string key)
        {
            bsKv.Key = key;
            // BinarySearch is correct only while KeyValues is sorted by this comparer, including
            // after deserialization or direct edits to the list.
            int index = KeyValues.BinarySearch(bsKv, comparer);
            // A missing key returns null, but a present key may also hold null, so null alone does
            // not mean absent.
            return (0 <= index) ? KeyValues[index].Value : null;
        }

        /// <summary>
        /// 지정된 surfix로 끝나는 Key를 검색하여 돌려준다.
        /// </summary>
        public
        string	FindSurfix(string surfix)
        {
            // Linear scan in sorted key order. When several keys end with surfix, the first one
            // wins.
            for (int i = 0; i < KeyValues.Count; ++i)
            {
                var pair = KeyValues[i];
                if (pair.Key.EndsWith(surfix))
                    return pair.Value;
            }
            return null;
        }

        /// <summary>
        /// 지정된 Key에 해당하는 KeyValue를 돌려준다.
        /// </summary>
        /// <returns>없으면 null</returns>
        public KeyValue FindKeyValue(string key)
        {
            bsKv.Key = key;
            int index = KeyValues.BinarySearch(bsKv, comparer);
            return (index < 0) ? null : KeyValues[index];
        }

        /// <summary>
        /// 지정된 Key에 해당하는 value를 문자열로서 돌려준다.
        /// </summary>
        public
        string	GetString(string key)
        {
            var value = Find(key);
            // A missing key and a null value both give the empty string.
            return value ?? string.Empty;
        }

        /// <summary>
        /// 지정된 Key에 해당하는 Value를 Vector2형으로 돌려준다.
        /// </summary>
        public
        Vector2	GetVector2(string key)
        {
            var value = Find(key);
            // Missing or empty values give zero. Parsing is left to ToVector2.
            return (!value.IsNullOrEmpty()) ? value.ToVector2() : Vector2.zero;
        }

        /// <summary>
        /// 지정된 Key에 해당하는 Value를 Vector3형으로 돌려준다.
        /// </summary>
        public
        Vector3	GetVector3(string key)
        {
            var value = Find(key);
            return (!value.IsNullOrEmpty()) ? value.ToVector3() : Vector3.zero;
        }

        /// <summary>
        /// 지정된 Key에 해당하는 Value를 Vector4형으로 돌려준다.
        /// </summary>
        public
        Vector4	GetVector4(string key)
        {
            var value = Find(key);
            return (!value.IsNullOrEmpty()) ? value.ToVector4() : Vector4.zero;
        }

        /// <summary>
        /// 지정된 Key에 해당하는 Value를 Quaternion형으로 돌려준다.
        /// </summary>
        public
        Quaternion	GetQuaternion(string key)
        {
            var value = Find(key);
            // Missing values give identity, not an all-zero quaternion.
            return (!value.IsNullOrEmpty()) ? value.ToQuaternion() : Quaternion.identity;
        }

        /// <summary>
        /// 지정된 Key에 해당하는 Value에 값을 지정한다.
        /// </summary>
        public
        bool	Set(string key, string value)
        {
            var pair = FindKeyValue(key);
            // Set never adds a key, so a new key needs AddKey first.
            if (null == pair)
                return false;
            pair.Value = value;
            return true;
        }

        /// <summary>
        /// 지정된 Key와 해당하는 Value를 삭제한다.
        /// </summary>
        public
        bool	RemoveKey(string key)
        {
            int index = FindIndex(key);
            if (0 <= index)
            {
                // Removal keeps the remaining order, so no re-sort is needed.
                KeyValues.RemoveAt(index);
                return true;
            }
            return false;
        }

        int FindIndex(string key)
        {
            bsKv.Key = key;
            return KeyValues.BinarySearch(bsKv, comparer);
        }

        class Comparer : IComparer<KeyValue>
        {
            public
            int Compare(KeyValue l, KeyValue r)
            {
                return string.Compare(l.Key, r.Key);
            }
        }
    }
}
