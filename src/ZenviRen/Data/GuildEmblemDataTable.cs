/*
 * Caches guild emblem sprites from a bundle path and an app path in one static list that is loaded
 * on first use. Both accessors load it first, so callers need no setup call.
 */
using ZenviRen.AssetBundle;
using SilvervineServerEngine;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.Data
{
    public class GuildEmblemDataTable
    {
        public GuildEmblemDataTable()
        {

        }
        static List<Sprite> emblemList;

        public static void LoadEmblemList()
        {
            if(emblemList == null)
            {
                Sprite[] emblemBundle = AssetBundleManager.LoadAllAssets<Sprite>("images/guild/emblem@bundle", true);
                Sprite[] emblemApp = AssetBundleManager.LoadAllAssets<Sprite>("images/guild/emblem@app", true);

                emblemList = new List<Sprite>();
                emblemList.AddRange(emblemBundle);
                emblemList.AddRange(emblemApp);
            }
        }

        public static List<Sprite> GuildEmblemList()
        {
            LoadEmblemList();

            // Returns a copy so callers cannot alter the cached list; the sprites themselves are
            // shared.
            return new List<Sprite>(emblemList);
        }

        public static Sprite GetEmblem(string name)
        {
            LoadEmblemList();

            // Null if no sprite matches; with duplicate names the first match wins, bundle sprites
            // before app ones.
            return emblemList.Find(item => item.name == name);
        }
    }
}
