/*
 * Enums with no access modifier, so internal, naming tween kinds and whether a step is appended or
 * joined, as in DOTween Sequence Append and Join.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

namespace ZenviRen.UI.StateSelector {
    enum TweenType {
        Alpha,
        Color,
        Move,
        MoveX,
        MoveY,
        Scale,
        ScaleX,
        ScaleY,
        Rotation,
        ShakeScale,
        ShakePosition,
    }

    enum SeqType {
        Append,
        Join,
    }
}
