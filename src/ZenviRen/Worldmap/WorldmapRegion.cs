using UnityEngine;
using ZenviRen.Data;

namespace ZenviRen.Worldmap
{
    /// <summary>
    /// A region of the world map scene: the map page (stage group) it stands for.
    /// </summary>
    public class WorldmapRegion : MonoBehaviour
    {
        [SerializeField] int page;

        public CampaignStageGroupData StageGroupData
        {
            get { return DB.CampaignStageDataManager.GetStageGroupData(page); }
        }
    }
}
