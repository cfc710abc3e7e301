// Stand-in for FxPro, a camera post-processing effect component: a behaviour the code switches on and off.
public class FxPro : UnityEngine.MonoBehaviour
{
}
