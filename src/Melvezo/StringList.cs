/*
 * A ScriptableObject list of strings with clean-up helpers. Sort and Unique each drop empty
 * entries first, then sort or deduplicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Melvezo
{
    public class StringList : ScriptableObject
    {
        public List<string> Strings = new List<string>();

        public void Sort()
        {
            RemoveEmptyEntry();

            // The default string comparer is culture-sensitive, not ordinal.
            Strings.Sort();
        }

        public void Unique()
        {
            RemoveEmptyEntry();

            Strings = Strings.Distinct().ToList();
        }

        public void RemoveEmptyEntry()
        {
            // Drops every entry the helper predicate matches, then marks the asset dirty.
            Strings.RemoveAll(StringExtMethod.IsNullOrEmpty);

            EditorUtilityAccess.SetDirty(this);
        }
    }
}
