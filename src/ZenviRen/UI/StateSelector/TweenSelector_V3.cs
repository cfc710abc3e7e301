/*
 * Plays named groups of DOTween animations and tracks the tweens each group starts so they can be
 * killed later. TweenProperty turns one configured animation into a Tweener, or, outside play
 * mode, writes the end value directly to the target for most types and returns null.
 * TweenState.Apply builds one Sequence from its properties in list order, appending or joining
 * each, and returns that sequence followed by any infinitely looping tweens run beside it.
 * TweenSelector_V3.Set kills earlier tweens, applies the state, registers every returned tween
 * with ActiveTweenPool by hash code, stores them under the state name and invokes OnComplete with
 * the name when the sequence completes.
 */
using System;
using System.Collections.Generic;
using ZenviRen;
using ZenviRen.UI;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenviRen.UI.StateSelector
{
    [Serializable]
    internal partial class TweenProperty
    {
        /// <summary>
        /// TweenState.Apply uses SeqType to choose Append or Join; Loops and LoopType go into the
        /// TweenParams, and a negative Loops also changes how TweenState schedules the tween.
        /// </summary>
        public SeqType SeqType;
        public TweenType TweenType;
        public float Duration;
        public float Delay;
        public Ease Ease = Ease.Linear;
        public int Loops;
        public LoopType LoopType;
        public Vector3 ValueVector3 = Vector3.zero;
        public Color ValueColor = Color.white;
        public float ValueFloat;

        public Tweener GetTweener()
        {
            // A non-positive Duration is replaced by 0.001 seconds, so every tween has a small
            // positive length; for example, Duration 0 gives d = 0.001.
            var d = Duration > 0 ? Duration : 0.001f;
            var param = new TweenParams();
            param.SetEase(Ease);
            param.SetDelay(Delay);
            // The same ease, delay and loop settings are applied through SetAs to whichever
            // tweener the switch below builds.
            param.SetLoops(Loops, LoopType);

            switch (TweenType)
            {
                case TweenType.Alpha:
                    // A CanvasGroup takes priority over a Graphic for alpha, and when neither is
                    // present nothing changes and null is returned.
                    if (GameObject.GetComponent<CanvasGroup>())
                    {
                        // Outside play mode no tweener is made; the end value is written at once.
                        if (Application.isPlaying)
                        {
                            var tw = GameObject.GetComponent<CanvasGroup>().DOFade(ValueFloat, d);
                            return tw.SetAs(param);
                        }
                
                        GameObject.GetComponent<CanvasGroup>().alpha = ValueFloat;
                        return null;
                    }
                    
                    if (GameObject.GetComponent<Graphic>())
                    {
                        if (Application.isPlaying)
                        {
                            var tw = GameObject.GetComponent<Graphic>().DOFade(ValueFloat, d);
                            return tw.SetAs(param);
                        }
                
                        GameObject.GetComponent<Graphic>().color = GameObject.GetComponent<Graphic>().color.OverrideAlpha(ValueFloat);
                        return null;
                    }

                    return null;
                
                case TweenType.Color:
                    if (Application.isPlaying)
                    {
                        var tw = GameObject.GetComponent<Graphic>().DOColor(ValueColor, d);
                        return tw.SetAs(param);
                    }
                
                    GameObject.GetComponent<Graphic>().color = ValueColor;
                    return null;
                
                case TweenType.Move:
                    if (Application.isPlaying)
                    {
                        var tw = GameObject.transform.DOLocalMove(ValueVector3, d);
                        return tw.SetAs(param);
                    }
                
                    GameObject.transform.localPosition = ValueVector3;
                    return null;
                
                case TweenType.MoveX:
                    if (Application.isPlaying)
                    {
                        var tw = GameObject.transform.DOLocalMoveX(ValueFloat, d);
                        return tw.SetAs(param);
                    }
                
                    GameObject.transform.SetLocalPositionX(ValueFloat);
                    return null;
                
                case TweenType.MoveY:
                    if (Application.isPlaying)
                    {
                        var tw = GameObject.transform.DOLocalMoveY(ValueFloat, d);
                        return tw.SetAs(param);
                    }
                
                    GameObject.transform.SetLocalPositionY(ValueFloat);
                    return null;
                
                case TweenType.Scale:
                    if (Application.isPlaying)
                    {
                        var tw = GameObject.transform.DOScale(ValueVector3, d);
                        return tw.SetAs(param);
                    }
                
                    GameObject.transform.localScale = ValueVector3;
                    return null;
                
                case TweenType.ScaleX:
                    if (Application.isPlaying)
                    {
                        var tw = GameObject.transform.DOScaleX(ValueFloat, d);
                        return tw.SetAs(param);
                    }
                
                    GameObject.transform.SetLocalScaleX(ValueFloat);
                    return null;
                
                case TweenType.ScaleY:
                    if (Application.isPlaying)
                    {
                        var tw = GameObject.transform.DOScaleY(ValueFloat, d);
                        return tw.SetAs(param);
                    }
                
                    GameObject.transform.SetLocalScaleY(ValueFloat);
                    return null;
                
                case TweenType.Rotation:
                    if (Application.isPlaying)
                    {
                        var tw = GameObject.transform.DOLocalRotate(ValueVector3, d);
                        return tw.SetAs(param);
                    }
                
                    GameObject.transform.localRotation = Quaternion.Euler(ValueVector3);
                    return null;
                
                // The shake types have no outside-play-mode branch, so they always build a
                // tweener.
                case TweenType.ShakePosition:
                    var tw2 = GameObject.transform.DOShakePosition(d, ValueVector3);
                    return tw2.SetAs(param);
                
                case TweenType.ShakeScale:
                    var tw3 = GameObject.transform.DOShakeScale(d, ValueVector3);
                    return tw3.SetAs(param);
                
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// MemberwiseClone makes a shallow copy, so any reference-type field in the clone points to
        /// the same object as in the original.
        /// </summary>
        public TweenProperty Clone()
        {
            return MemberwiseClone() as TweenProperty;
        }
    }

    [Serializable]
    internal class TweenState
    {
        public string Name;
        public List<TweenProperty> TweenPropertyList = new List<TweenProperty>();
        
        public List<Tween> Apply()
        {
            List<Tween> list = new List<Tween>();
            // The sequence is always element 0 of the returned list, and TweenSelector_V3.Set
            // relies on that position to attach the completion callback.
            Sequence seq = DOTween.Sequence();
            list.Add(seq);

            // Properties whose GameObject is null are removed from the stored list before the
            // sequence is built.
            TweenPropertyList.RemoveAll(x => x.GameObject == null);
            TweenPropertyList.ForEach(x =>
            {
                // A negative Loops means an infinite loop, so such a tweener is kept out of the
                // sequence, paused, and started by a callback at its point in the timeline; it
                // keeps running on its own and is returned separately so it can be killed.
                if (x.Loops < 0)
                {
                    var tw = x.GetTweener();
                    if (tw == null)
                        return;
                    tw.Pause();
                    list.Add(tw);
                    seq.AppendCallbackFix(() => tw.Play());
                    return;
                }

                switch (x.SeqType)
                {
                    case SeqType.Append:
                        seq.Append(x.GetTweener());
                        break;
                    case SeqType.Join:
                        seq.Join(x.GetTweener());
                        break;
                    // Any SeqType other than Append or Join throws here, which stops the rest of
                    // Apply.
                    default: throw new ArgumentOutOfRangeException();
                }
            });

            seq.Play();


            return list;
        }
    }

    public class TweenSelector_V3 : UIBehaviour, IStateSelector, IStateEditor
    {
        [SerializeField]
        [HideInInspector]
        List<TweenState> stateList = new List<TweenState>();

        [ShowInInspector]
        [DisplayAsString]
        string currentStateName = string.Empty;

        [SerializeField]
        [ValueDropdown("StateDropdownList")]
        [HorizontalGroup("default")]
        string defaultStateName;

        /// <summary>
        /// When true, only the tweens of the state being set are killed first, so different states
        /// can animate at the same time; when false, every tracked tween is killed.
        /// </summary>
        [SerializeField]
        [LabelText("다중 실행 허용")]
        bool isParallelTween;

        public class CompleteEvent : UnityEvent<string>
        {
        }

        protected override void Awake()
        {
            base.Awake();

            // The default state goes through Set, so its tweens are tracked and can be killed like
            // those of any later call.
            if (defaultStateName != null)
                Set(defaultStateName);
        }

        public bool Set(string name)
        {
            var state = stateList.Find(x => x.Name == name);
            if (state != null)
            {
                if (isParallelTween)
                    KillTween(name);
                else
                    KillTweens();
                
                var list = state.Apply();
                currentStateName = state.Name;
                // Each tween is registered under its GetHashCode, the same key that KillTween and
                // KillTweens pass to ActiveTweenPool.Kill.
                list.ForEach(x => ActiveTweenPool.Instance.Add(x.GetHashCode(), x));
                // KillTween or KillTweens has already removed any earlier entry for this name, so
                // the new tweens are stored here.
                tweenListByName[name] = list;
                // Completion is attached to the sequence at index 0 after Apply has started it;
                // the infinite-loop tweens sit outside that sequence.
                list[0].onComplete = () => onComplete.Invoke(name);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The tweens started by Set are grouped here by state name, so they can be killed for one
        /// state or for all states at once.
        /// </summary>
        Dictionary<string, List<Tween>> tweenListByName = new Dictionary<string, List<Tween>>();
        CompleteEvent onComplete = new CompleteEvent();
        public CompleteEvent OnComplete
        {
            get { return onComplete; }
        }

        public void KillTweens()
        {
            // Kills every tracked tween of every state through the pool, then empties the map.
            tweenListByName.ForEach(x => x.Value.ForEach(t => ActiveTweenPool.Instance.Kill(t.GetHashCode())));
            tweenListByName.Clear();
        }

        private void KillTween(string name)
        {
            // A name with no tracked tweens is ignored.
            if (tweenListByName.ContainsKey(name))
            {
                tweenListByName[name].ForEach(x => ActiveTweenPool.Instance.Kill(x.GetHashCode()));
                tweenListByName.Remove(name);
            }
        }
    }
}
