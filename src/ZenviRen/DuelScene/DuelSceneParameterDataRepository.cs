using System.Collections.Generic;
using IxmeZa;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The scene settings of single-player stages, keyed by stage ID, from the table
    /// "Data/DuelSceneParameterData" when the bundle holds one: {"900000": {"MyName": ...,
    /// "OpponentName": ..., "BattlefieldImage": ...}}. A stage without a row gives null.
    /// </summary>
    public static class DuelSceneParameterDataRepository
    {
        class Row
        {
            public string MyName;
            public string OpponentName;
            public string BattlefieldImage;
        }

        static Dictionary<int, Row> table;

        public static DuelSceneParameter Get(int stageId)
        {
            if (table == null)
                table = BundleResources.LoadEncodedJson<Dictionary<int, Row>>("Data/DuelSceneParameterData") ?? new Dictionary<int, Row>();

            Row row;
            if (!table.TryGetValue(stageId, out row))
                return null;

            return new DuelSceneParameter(row.MyName, row.OpponentName, stageId) { BattlefieldImage = row.BattlefieldImage };
        }
    }
}
