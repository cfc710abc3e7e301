using System.Collections.Generic;
using System.Linq;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The formation of an all-out attack: the attackers' slots in attack order, as an ID such as
    /// "Slot4_Slot5_Slot6".
    /// </summary>
    public class AllOutAttackFormationID
    {
        public readonly string ID;

        public AllOutAttackFormationID(List<SlotEnum> slotEnums)
        {
            ID = string.Join("_", slotEnums.Select(slotEnum => slotEnum.ToString()));
        }
    }

    /// <summary>
    /// How an all-out attack's formation is laid out on the screen: the prefab of its group cut-in
    /// (empty: the default one).
    /// </summary>
    public class AllOutAttackFormation
    {
        public string GroupCutInPrefab = string.Empty;
    }
}
