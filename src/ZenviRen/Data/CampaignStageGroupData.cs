using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    /// <summary>
    /// One page of the world map: the campaign stages StageIDFrom to StageIDTo, shown as chapter
    /// ChapterNum at a place of the world. Stages is filled by CampaignStageDataManager in ID
    /// order.
    /// </summary>
    public partial class CampaignStageGroupData
    {
        public int Page;
        public int ChapterNum;
        public int StageIDFrom;
        public int StageIDTo;
        public string WorldLocationKey;
        public string LocationKey;
        public string BackgroundImage;

        [JsonIgnore]
        public List<CampaignStageData> Stages = new List<CampaignStageData>();

        public bool Contains(int stageID)
        {
            return StageIDFrom <= stageID && stageID <= StageIDTo;
        }
    }
}
