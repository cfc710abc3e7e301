/*
 * Switches a UI object between named states: each Status writes saved values to target
 * GameObjects, then starts DOTween animations built from TweenerProperty settings. Finite tweens
 * are chained or joined into one Sequence, while infinite-loop tweens are played on their own
 * because a sequence cannot run them. Every started tween is registered in ActiveTweenPool under
 * its hash code, and the selector keeps the hash list of the last applied state so that KillTween
 * can stop those tweens before the next state is applied. Awake applies the default index, and
 * presets map to states named with an "@" prefix.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;
using ZenviRen;

namespace ZenviRen.UI
{
	public partial class StatusSelector_old : UIBehaviour
	{
		#region [Propertys]

		[System.Serializable]
		public partial class Property
		{
			/// <summary>
			/// When use is false, Apply leaves the target untouched.
			/// </summary>
			[SerializeField, HideLabel, HorizontalGroup(20, 5)]
			public bool use = false;

			/// <summary>
			/// Enables the entry and records the target's current active flag, color and
			/// interactable state as its values.
			/// </summary>
			public Property(GameObject target)
			{
				// 타겟 오브젝트 체크
				use = true;
				this.target = target;

				// 타겟 오브젝트 기본값 저장
				active = target.activeSelf;
				if (UseColor()) Color = target.GetComponent<Graphic>().color;
				if (UseInteractable()) interactable = target.GetComponent<Selectable>().interactable;
			}

			[SerializeField, HorizontalGroup(30), LabelWidth(10f), LabelText("A"), EnableIf("use")]
			public bool active = false;
			[SerializeField, HorizontalGroup(30), LabelWidth(0.1f), ShowIf("UseColor"), EnableIf("use")]
			public Color Color;
			[SerializeField, HorizontalGroup(30), LabelWidth(10f), LabelText("I"), ShowIf("UseInteractable"), EnableIf("use")]
			public bool interactable = false;

			public void Apply()
			{
				if (use)
				{
					target.SetActive(active);

					if (UseColor())
					{
						target.GetComponent<Graphic>().color = Color;
					}

					if (UseInteractable())
					{
						target.GetComponent<Selectable>().interactable = interactable;
					}
				}
			}

			public bool IsEqualTarget(GameObject target)
			{
				return this.target == target;
			}

			/// <summary>
			/// The color and interactable fields only apply, and only show in the inspector, when
			/// the target has a Graphic or a Selectable.
			/// </summary>
			public bool UseColor()
			{
				return target.GetComponent<Graphic>() != null;
			}

			public bool UseInteractable()
			{
				return target.GetComponent<Selectable>() != null;
			}
		}
		#endregion

		#region [Tweener]

		[System.Serializable]
		public partial class TweenerProperty
		{
			/// <summary>
			/// Picks which transform or graphic property the tween animates and whether valueFloat,
			/// valueVector3 or valueColor supplies the end value.
			/// </summary>
			public enum TweenType
			{
				Alpha,
				Color,
				Rotation,
				Scale,
				ScaleXYZ,
				Move
			}

			[SerializeField, Indent(1), EnableIf("IsEnable")]
			public bool Join = false;
			[SerializeField, Indent(1), EnableIf("IsEnable")]
			public float duration = 0.0f;
			[SerializeField, Indent(1), EnableIf("IsEnable")]
			public float delay = 0.0f;
			[SerializeField, Indent(1), EnableIf("IsEnable")]
			public int loops = 0;
			[SerializeField, Indent(1), EnableIf("IsEnable")]
			public TweenType tweenType = TweenType.Alpha;

			[SerializeField, Indent(1), ShowIf("IsFloat"), EnableIf("IsEnable"), LabelText("value")]
			public float valueFloat = 0.0f;
			[SerializeField, Indent(2), ShowIf("IsLoops")]
			public LoopType loopType = LoopType.Yoyo;
			[SerializeField, Indent(1), EnableIf("IsEnable")]
			public Ease ease = Ease.Linear;
			[SerializeField, Indent(1), ShowIf("IsVector3"), EnableIf("IsEnable"), LabelText("value")]
			public Vector3 valueVector3 = Vector3.zero;
			[SerializeField, Indent(1), ShowIf("IsColor"), EnableIf("IsEnable"), LabelText("value")]
			public Color valueColor = Color.white;

			public Tweener Apply()
			{
				if (IsEnable())
				{
					// Ease, delay and loop settings are gathered once and then copied onto
					// whichever tween the switch creates.
					TweenParams param = new TweenParams();
					param.SetEase(ease);
					param.SetDelay(delay);
					param.SetLoops(loops, loopType);
					switch (tweenType)
					{
						case TweenType.Scale:
							return target.transform.DOScale(valueFloat, duration).SetAs(param);

						case TweenType.ScaleXYZ:
							return target.transform.DOScale(valueVector3, duration).SetAs(param);

						case TweenType.Color:
							return target.GetComponent<Graphic>().DOColor(valueColor, duration).SetAs(param);

						case TweenType.Alpha:
							// Alpha fades the Graphic if there is one, otherwise a CanvasGroup on
							// the same object.
							if (target.GetComponent<Graphic>())
								return target.GetComponent<Graphic>().DOFade(valueFloat, duration).SetAs(param);
							else
								return target.GetComponent<CanvasGroup>().DOFade(valueFloat, duration).SetAs(param);

						case TweenType.Rotation:
							return target.transform.DOLocalRotate(valueVector3, duration).SetAs(param);

						case TweenType.Move:
							return target.transform.DOLocalMove(valueVector3, duration).SetAs(param);
					}
				}
				// Returned when there is no target.
				return null;
			}

			private bool IsEnable() { return target != null; }
			private bool IsFloat() { return tweenType == TweenType.Scale || tweenType == TweenType.Alpha; }
			private bool IsVector3() { return tweenType == TweenType.ScaleXYZ || tweenType == TweenType.Rotation || tweenType == TweenType.Move; }
			private bool IsColor() { return tweenType == TweenType.Color; }
			/// <summary>
			/// The loop type only matters, and is only shown, when the tween repeats: more than one
			/// loop, or a negative count meaning infinite.
			/// </summary>
			private bool IsLoops() { return loops > 1 || loops < 0; }
			public bool IsInfiniteLoops() { return loops < 0; }
		}
		#endregion

		#region [Status]
		[System.Serializable]
		public class Status
		{
            [HorizontalGroup(0)]
            public string Name;
            [SerializeField, Indent(1), LabelText("Property"), ListDrawerSettings(DraggableItems = false, HideAddButton = true)]
			public List<Property> propertyList;
			[SerializeField, Indent(1), LabelText("Tweener"), ListDrawerSettings(DraggableItems = true, HideAddButton = true)]
			public List<TweenerProperty> tweenerList;

			[HorizontalGroup(50), Button]
			public List<int> Apply()
			{
				foreach (Property property in propertyList)
				{
					property.Apply();
				}

				// With no tweeners the state returns null, so the selector then holds no tweens to
				// kill.
				if (tweenerList.Count > 0)
				{
					List<int> hashCodeList = new List<int>();

					// Tweener Sequence
					Sequence sequence = DOTween.Sequence();
					foreach (var tweener in tweenerList)
					{
						Tweener t = tweener.Apply();
						// These tweens start at once, in parallel with the sequence, instead of
						// waiting for their place in it.
						if (tweener.IsInfiniteLoops()) // 시퀀스에서 무한루프 되는 트위너는 출력하지 않음 - 따라서 수동으로 재생
						{
							t.Play();
							hashCodeList.Add(t.GetHashCode());
							ActiveTweenPool.Instance.Add(t.GetHashCode(), t);
						}
						else if (tweener.Join)
							sequence.Join(t);
						else
							sequence.Append(t);
					}
					sequence.Play();
					hashCodeList.Add(sequence.GetHashCode());
					// The sequence's hash is last in the list; the caller keeps the list and
					// passes each hash back to ActiveTweenPool.Kill.
					ActiveTweenPool.Instance.Add(sequence.GetHashCode(), sequence);

					return hashCodeList;
				}

				return null;
			}
		}
		#endregion

		public enum StatusPreset
		{
			Normal,
			Highlighted,
			Pressed,
			Disabled
		}

		public string DefaultName { get { return defaultName; } }
		public int DefaultIndex { get { return defaultIndex; } }

		[SerializeField, HorizontalGroup("Default"), LabelText("Default"), DisplayAsString, LabelWidth(0.1f)]
		private int defaultIndex = 0;
		[SerializeField, HorizontalGroup("Default"), LabelText("Default"), DisplayAsString]
		private string defaultName = "--";

        [SerializeField, HorizontalGroup("Preview"), LabelText("Preview"), DisplayAsString, LabelWidth(0.1f)]
        private int previewIndex = 0;

        [Title("Status")]
        [SerializeField, ListDrawerSettings(DraggableItems = false)]
        public List<Status> statusList;

		/// <summary>
		/// Hash codes of the tweens started by the last applied state.
		/// </summary>
		private List<int> prevHashCodeList;

		protected override void Awake()
		{
			SetStatus(defaultIndex);
		}

		public void SetStatus(string name)
		{
			// The previous state's tweens are killed even if no state has this name.
			KillTween();

			var find = statusList.Find(x => x.Name == name);
			if (find != null)
			{
				prevHashCodeList = find.Apply();
			}
		}

		public void SetStatus(int index)
		{
			KillTween();

			if (statusList != null && statusList.Count > 0)
			{
				prevHashCodeList = statusList[index].Apply();
			}
		}

		public void SetStatusByPreset(StatusPreset preset)
		{
			SetStatus("@" + preset);
		}

		/// <summary>
		/// Looks up and kills, through ActiveTweenPool, each tween recorded for the last state.
		/// </summary>
		private void KillTween()
		{
			if (prevHashCodeList == null)
				return;

			foreach (var hash in prevHashCodeList)
				ActiveTweenPool.Instance.Kill(hash);
		}
	}
}
