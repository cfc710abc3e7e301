using IxmeZa;
using Melvezo;
using ZenviRen.DuelScene;

namespace ZenviRen.Cutscene
{
    public partial class BattlefieldDialogue
    {
        [Injection] DuelSceneMainModule duelScene;
        [Injection] BattlefieldModule battlefield;
        [Injection] MyPlayerHandModule myPlayerHand;

        /// <summary>
        /// The slot lit by the spotlight, until the spotlight goes.
        /// </summary>
        Slot highlightedSlot;

        CutsceneTargetingArrow arrowUIInstance;

        /// <summary>
        /// Made from its prefab under the dialogue when first shown.
        /// </summary>
        CutsceneTargetingArrow arrowUI
        {
            get
            {
                if (arrowUIInstance == null)
                    arrowUIInstance = Instantiate(BundleResources.Load<CutsceneTargetingArrow>("Prefabs/Cutscene/TargetingArrow"), transform);
                return arrowUIInstance;
            }
        }
    }
}
