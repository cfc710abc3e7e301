using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// A path of knots in the local space of a UI layer. A good knot is one that the path must
    /// reach; the mover eases into it.
    /// </summary>
    public class UiPath
    {
        public readonly List<Vector3> Knots = new List<Vector3>();
        public readonly List<bool> Good = new List<bool>();

        public void AddKnot(Vector3 position, bool good)
        {
            Knots.Add(position);
            Good.Add(good);
        }
    }

    /// <summary>
    /// Moves its object along a UiPath, Duration seconds from one knot to the next.
    /// </summary>
    public class UiPathMover : MonoBehaviour
    {
        public float Duration = 0.3f;

        public void Move(UiPath path)
        {
            if (path.Knots.Count == 0)
                return;

            transform.localPosition = path.Knots[0];
            var seq = DOTween.Sequence();
            for (int i = 1; i < path.Knots.Count; i++)
            {
                seq.Append(transform.DOLocalMove(path.Knots[i], Duration).SetEase(path.Good[i] ? Ease.OutQuad : Ease.Linear));
            }
            Holder.Add(seq);
        }
    }
}
