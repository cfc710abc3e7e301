/*
 * Takes a snapshot of every texture loaded at the moment of construction. It records per-texture
 * size data keyed by an int taken from the native texture pointer, and adds up their runtime
 * memory. Dump logs one snapshot sorted by size. Diff compares two snapshots by key and logs the
 * entries found in only one of them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Profiling;

namespace Melvezo
{
    public class TextureUsage
    {
        public Dictionary<int, Item> TextureInfoes;
        public long TotalSize;

        public TextureUsage()
        {
            TextureInfoes = new Dictionary<int, Item>();

            Texture[] textures = Resources.FindObjectsOfTypeAll<Texture>();
            
            int undefinedId = -1;

            for (int i = 0; i < textures.Length; ++i)
            {
                Texture texture = textures[i];
                
                Item item = new Item();
                // Cuts the 64-bit native pointer down to an int, so two textures can end up with
                // the same key.
                item.Id = unchecked((int)texture.GetNativeTexturePtr().ToInt64());
                item.Name = texture.name;
                item.Width = texture.width;
                item.Height = texture.height;
                item.Size = Profiler.GetRuntimeMemorySizeLong(texture);
                item.MegaSize = item.Size / 1024.0f / 1024.0f;

                var texture2D = texture as Texture2D;

                if (texture2D != null)
                {
                    // Only Texture2D gets a Format; for any other texture it stays null.
                    item.Format = texture2D.format.ToString();   
                }
                
                // Added before the dictionary insert, so a texture whose insert fails still counts
                // toward the total.
                TotalSize += item.Size;

                // ID 유니크함 보장 안됨. 뇌피셜로 로드된 순서를 보장시키겠다
                if(!TextureInfoes.TryAdd(item.Id, item))
                {
                    // On a clash the item gets the next negative id (-1, -2, ...). These ids
                    // depend on the order of this snapshot, so the same texture may get a
                    // different id in another snapshot.
                    item.Id = undefinedId--;
                    if(!TextureInfoes.TryAdd(item.Id, item))
                    {
                        Debug.LogError("TextureUsage.TextureUsage(): " + item.Id);
                    }
                }
            }
        }

        public void Dump()
        {
            List<Item> items = TextureInfoes.Values.ToList();

            // Sorts in descending order of Size.
            items.Sort((a, b) =>
            {
                return (int)(b.Size - a.Size);
            });

            StringBuilder stringBuilder = new StringBuilder();

            // Converts bytes to MiB. For example, 3145728 bytes shows as 3.00.
            stringBuilder.AppendLine(string.Format("Count: {0} / Size: {1:F2}", items.Count, TotalSize / 1024.0f / 1024.0f));

            for (int i = 0; i < items.Count; i++)
            {
                stringBuilder.AppendLine(items[i].Dump());
            }

            Debug.Log(stringBuilder.ToString());
        }

        /// <summary>
        /// Logs the counts and sizes as "this / rhs / this minus rhs". It then lists the entries
        /// whose key appears only here (LHS) and those whose key appears only in rhs. Matching is
        /// by key alone, so a key found in both snapshots is never listed, even if it belongs to
        /// different textures.
        /// </summary>
        public void Diff(TextureUsage rhs)
        {
            StringBuilder stringBuilder = new StringBuilder();

            int countLhs = this.TextureInfoes.Count;
            int countRhs = rhs.TextureInfoes.Count;

            stringBuilder.AppendLine($"Count: {countLhs} / {countRhs} / {countLhs - countRhs}");
            
            float sizeLhs = this.TotalSize / 1024.0f / 1024.0f;
            float sizeRhs = rhs.TotalSize / 1024.0f / 1024.0f;

            stringBuilder.AppendLine($"Size: {sizeLhs:F2} / {sizeRhs:F2} / {sizeLhs - sizeRhs:F3}");

            stringBuilder.AppendLine("LHS: ");

            foreach (var item in this.TextureInfoes)
            {
                // A null result is taken to mean rhs has no entry with this key.
                var rhsItem = rhs.TextureInfoes.GetOrDefault(item.Key);

                if (rhsItem == null)
                {
                    stringBuilder.AppendLine($"{item.Value.Dump()}");
                }
            }
            
            stringBuilder.AppendLine("RHS: ");
            
            foreach (var item in rhs.TextureInfoes)
            {
                var lhsItem = TextureInfoes.GetOrDefault(item.Key);

                if (lhsItem == null)
                {
                    stringBuilder.AppendLine($"{item.Value.Dump()}");
                }
            }
            
            Debug.Log(stringBuilder.ToString());
        }

        /// <summary>
        /// Data for one texture. MegaSize is Size in MiB.
        /// </summary>
        public class Item
        {
            public int      Id;
            public string   Name;
            public int      Width;
            public int      Height;
            public long     Size;
            public float    MegaSize;
            public string   Format;

            public string Dump()
            {
                return $"{Id} / {Name} / {Width} / {Height} / {Format} / {MegaSize:F2}";
            }
        };
    }
}
