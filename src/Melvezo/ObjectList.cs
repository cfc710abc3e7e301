/*
 * A ScriptableObject list of Unity objects with clean-up helpers. Sort and Unique both drop empty
 * entries first, then order the list by type name plus object name, or remove duplicates.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Melvezo
{
    public partial class ObjectList : ScriptableObject
    {
        public ObjectList()
        {
            Objects = new List<Object>();
        }

        public void Sort()
        {
            RemoveEmptyEntry();

            // Compares the concatenated type name and object name ordinally, so a "Material"
            // object comes before any "Texture2D" object.
            Objects.Sort((l, r) =>
            {
                return string.CompareOrdinal(
                        l.GetType().Name + l.name,
                        r.GetType().Name + r.name
                    );
            });
        }

        public void Unique()
        {
            RemoveEmptyEntry();

            Objects = Objects.Distinct().ToList();
        }

        public void RemoveEmptyEntry()
        {
            // The == on UnityEngine.Object also treats destroyed objects as null, so those entries
            // are removed as well.
            Objects.RemoveAll(e => e == null);

            EditorUtilityAccess.SetDirty(this);
        }
    }
}
