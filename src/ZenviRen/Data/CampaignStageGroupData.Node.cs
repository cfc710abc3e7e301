using System.Collections.Generic;
using IxmeZa;
using UnityEngine;
using ZenviRen.Worldmap;

namespace ZenviRen.Data
{
    public partial class CampaignStageGroupData
    {
        /// <summary>
        /// The places the world map passes on its way to this page, as WorldmapTransition takes
        /// them: "Region/Location" items split by commas or spaces; empty for none.
        /// </summary>
        public string NodePath;

        public List<Node> GetNodePath()
        {
            var path = new List<Node>();
            if (string.IsNullOrEmpty(NodePath))
                return path;
            foreach (string region in NodePath.Split(", ".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries))
                path.Add(new Node(region));
            return path;
        }

        /// <summary>
        /// A place on the world map: a region (its prefab under Prefabs/DetailWorldmap) and
        /// optionally a location inside it, written "Region/Location".
        /// </summary>
        public class Node
        {
            public readonly string RegionName;
            public readonly string LocationName;

            public Node(string region)
            {
                var parts = region.Split('/');
                RegionName = parts[0];
                LocationName = parts.Length > 1 ? parts[1] : string.Empty;
            }

            public GameObject RegionPrefab
            {
                get { return BundleResources.Load<GameObject>("Prefabs/DetailWorldmap/" + RegionName); }
            }

            /// <summary>
            /// The region's object in the world map scene, found by the region's name.
            /// </summary>
            public WorldmapRegion Region
            {
                get { return Melvezo.GameObjectEx.Find<WorldmapRegion>(RegionName); }
            }
        }
    }
}
