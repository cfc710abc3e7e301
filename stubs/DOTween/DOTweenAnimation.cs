// Stand-in for DOTween Pro's DOTweenAnimation: the component whose tween is set up in the editor; with no editor data it plays nothing.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
    }
}
