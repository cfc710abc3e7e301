// Stand-in for the Soft Mask library's component (SoftMasking.SoftMask): marks a UI subtree as soft-masked; nothing is drawn.
using UnityEngine.EventSystems;

namespace SoftMasking
{
    public class SoftMask : UIBehaviour
    {
    }
}
