/*
 * Drives a UI object through named visual states: each state first writes saved values to other
 * GameObjects (active flag, color, interactable, nested state name), then builds and plays DOTween
 * animations. StatusSelector finds a state by name or index, kills the tweens that earlier states
 * left under the same TargetSetName, and stores the new ones under that key, so states with
 * different keys animate independently. Property lazily looks up and caches the target's Graphic,
 * Selectable and nested StatusSelector. Infinite-loop tweens from states whose name contains
 * "Match" are registered with TweenSync, which restarts and seeks them so they share one playback
 * position.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;
using System.Linq;
using System;
using IxmeZa;
using Melvezo;

namespace ZenviRen.UI
{
	#region [Propertys]
	[Serializable]
	internal partial class Property
	{
		/// <summary>
		/// Serialized snapshot written back by Apply; the color, interactable and status fields are
		/// only shown in the inspector when the target has the matching component.
		/// </summary>
		[SerializeField, HorizontalGroup(30), LabelWidth(10f), LabelText("A")]
		private bool active = false;
		[SerializeField, HorizontalGroup(30), LabelWidth(0.1f), ShowIf("HasGraphic")]
		private Color Color;
        [SerializeField, HorizontalGroup(30), LabelWidth(10f), LabelText("I"), ShowIf("HasSelectable")]
        private bool interactable = false;
        [SerializeField, HorizontalGroup(0), HideLabel, ValueDropdown("GetStatusNameDropdownList"), ShowIf("HasStatusSelector")]
		private string statusName;

		private Graphic graphic;
        private Selectable selectable;
		private StatusSelector statusSelector;

		/// <summary>
		/// These flags record whether a lookup was already made, so a target without the component
		/// is not queried with GetComponent again.
		/// </summary>
		private bool isInitedGraphic = false;
        private bool isInitedSelectable = false;
		private bool isInitedStatusSelector = false;
		

        /// <summary>
        /// Captures the target's current state as the defaults, so a newly added entry reproduces
        /// how the object looks now.
        /// </summary>
        public Property(GameObject target)
		{
			if (target == null)
			{
				Debug.LogWarning("StatusSelector에서 삭제된 오브젝트에 접근하고 있습니다.");
				return;
			}

			// 타겟 오브젝트 체크
			this.target = target;

			// 타겟 오브젝트 기본값 저장
			active = target.activeSelf;
			if (HasGraphic())
			{
				Color = graphic.color;
			}
			if (HasSelectable())
			{
				interactable = selectable.interactable;
			}
		}

		/// <summary>
		/// 프로퍼티 적용하기
		/// </summary>
		public void Apply()
		{
			if (target == null)
			{
				return;
			}

			target.SetActive(active);
			// An object switched off gets no color, interactable or nested state change; only its
			// active flag is written.
			if (active == false)
			{
				return;
			}

			if (HasGraphic())
			{
				graphic.color = Color;
			}
			if (HasSelectable())
			{
				selectable.interactable = interactable;
			}
			if (HasStatusSelector())
			{
				// Applying a nested selector lets one state cascade into child states.
				statusSelector.Set(statusName);
			}
		}

		public bool IsEqualTarget(GameObject target)
		{
			return this.target == target;
		}

		private bool HasGraphic()
		{
			if (isInitedGraphic == false)
			{
				isInitedGraphic = true;
				graphic = target.GetComponent<Graphic>();
			}
			return graphic != null;
		}

		private bool HasSelectable()
		{
			if (isInitedSelectable == false)
			{
				isInitedSelectable = true;
				selectable = target.GetComponent<Selectable>();
			}
			return selectable != null;
		}

		private bool HasStatusSelector()
		{
			if (isInitedStatusSelector == false)
			{
				isInitedStatusSelector = true;
				statusSelector = target.GetComponent<StatusSelector>();
			}
			return statusSelector != null;
		}
	}
	#endregion

	/// <summary>
	/// Groups tweens by a key so that looping tweens under one key play in step; weak references
	/// keep the registry from holding tweens alive.
	/// </summary>
	internal static class TweenSync
	{
		// Dictionary<key, List<weakList>>
		private static Dictionary<string, List<IxmeZa.WeakReference<Tween>>> data = new Dictionary<string, List<IxmeZa.WeakReference<Tween>>>();

		public static void Add(string name, Tween tw)
		{
			// value add처리
			IxmeZa.WeakReference<Tween> wTween = new IxmeZa.WeakReference<Tween>(tw);

			// key없으면 new
			List<IxmeZa.WeakReference<Tween>> weakList;
			if (data.TryGetValue(name, out weakList)==false)
			{
				weakList = new List<IxmeZa.WeakReference<Tween>>();
				data.Add(name, weakList);
			}

			Action<int> removeItem = (removeIndex) =>
			{
				weakList.SwitchingRemoveAt(removeIndex);
			};
			// Tween 살아있는지 체크
			for (int i = 0; i < weakList.Count; i++)
			{
				// Dead or inactive entries are dropped, and i is stepped back so the entry now at
				// that index is checked too.
				if (weakList[i].IsAlive == false || weakList[i].Target.IsActive() == false)
				{
					removeItem(i);
					--i;
				}
			}

			// 플레이한 트윈이 무한루프일때만(?)함
			if(weakList.Count > 0)
			{
				// 첫번째 Tween의 loop을 검사하여 무한루프 이거나 1번 이상 재생해야하는 트윈만 체크함
				if(weakList.First().Target.Loops() == -1 || weakList.First().Target.Loops() > 0)
				{
					// 첫번째 Tween의 경과시간 체크
					float standardElapsedTime = weakList.First().Target.Elapsed(true);

					// Example: if the first tween is 1.3 s in, every other tween is restarted with
					// no delay and jumped to 1.3 s.
					for (int i = 1; i < weakList.Count; i++) // 첫번째 Tween과 비교하여 못따라가는 Tween은 강제로 맞춰줌
					{
						weakList[i].Target.Restart(true, 0);
						weakList[i].Target.Goto(standardElapsedTime, true);
					}

					// 나중에 시작하는 Tween도 싱크 맞춰줌
					tw.Restart(true, 0);
					// The new tween is aligned to the same time before it joins the list, so it
					// does not start out of phase.
					tw.Goto(standardElapsedTime, true);
				}
			}

			weakList.Add(wTween);
		}
	}

	[Serializable]
	internal class TargetSet
	{
		public string Name;
	}

	#region [Status]
	[Serializable]
	internal class Status
	{
		[SerializeField, HorizontalGroup(0), GUIColor(0.0f, 1.0f, 0.992f, 1.0f)]
		public string Name;
		[SerializeField, Indent(1)]
		public string TargetSetName;
		[SerializeField, Indent(1), LabelText("Property"), ListDrawerSettings(DraggableItems = false, HideAddButton = true)]
		private List<Property> propertyList;
		[SerializeField, Indent(1), LabelText("Tweener"), ListDrawerSettings(DraggableItems = true, HideAddButton = true, OnTitleBarGUI = "AddTweener")]
		private List<TweenerProperty> tweenerList;

		[HorizontalGroup(50), Button, GUIColor(0.56f, 0.88f, 1.0f, 1.0f)]
		public List<Tween> Apply()
		{
			// propertyList must be non-null; properties are applied before any tween starts.
			foreach (Property property in propertyList)
			{
				property.Apply();
			}

			if(tweenerList != null)
			{
				List<Tween> tweenList = new List<Tween>();

				// Tweener Sequence
				Sequence sequence = DOTween.Sequence();
				foreach (var tweener in tweenerList)
				{
					// Infinite-loop tweeners are created inside a callback at their place in the
					// sequence and played on their own.
					if (tweener.IsInfiniteLoops()) // 시퀀스에서 무한루프 되는 트위너는 출력하지 않음 - 따라서 수동으로 재생
					{
						sequence.AppendCallbackFix(() =>
						{
							Tweener t = tweener.Apply();
							t.Play();
							// The returned list is shared with these callbacks, so tweens started
							// later by the sequence still reach the list held by the selector and
							// are killed with it.
							tweenList.Add(t);

							if (Name.Contains("Match"))
							{
								TweenSync.Add("Match", t);
							}
						});
					}
					else
					{
						Tweener t = tweener.Apply();
						if (tweener.Join)
							sequence.Join(t);
						else
							sequence.Append(t);
					}
				}
				sequence.Play();
				tweenList.Add(sequence);

				return tweenList;
			}

			// Null is allowed here; KillTween skips a null entry.
			return null;
		}
	}
	#endregion

	/// <summary>
	/// Awake applies the state at defaultIndex.
	/// </summary>
	public class StatusSelector : UIBehaviour, StateSelector.IStateSelector
	{
		[SerializeField, HorizontalGroup("Default"), LabelText("Default"), DisplayAsString, LabelWidth(0.1f)]
		private int defaultIndex = 0;

		[Title("Status")]
		[SerializeField, PropertyOrder(1), ListDrawerSettings(DraggableItems = false, HideAddButton = true)]
		private List<Status> statusList;
		[SerializeField, HorizontalGroup("Default"), LabelText("Default"), DisplayAsString]
		private string defaultName = "--";

		/// <summary>
		/// Maps each TargetSetName to the tweens of its last applied state.
		/// </summary>
		private Dictionary<string, List<Tween>> tweenListDic = new Dictionary<string, List<Tween>>();

		public string DefaultName { get { return defaultName; } }
		public int DefaultIndex { get { return defaultIndex; } }

		protected override void Awake()
		{
			SetStatus(defaultIndex);
		}

		public bool Set(string name)
		{
			// Returns false and changes nothing when no state has this name; on a duplicate name
			// the first match wins.
			var find = statusList.Find(x => x.Name == name);
			if (find != null)
			{
				KillTween(find.TargetSetName);

				var tweenList = find.Apply();
				AddTweenListDic(find.TargetSetName, tweenList);
				return true;
			}

			return false;
		}

		/// <summary>
		/// index must lie within statusList; an empty or null list returns false.
		/// </summary>
		public bool SetStatus(int index)
		{
			if (statusList != null && statusList.Count > 0)
			{
				KillTween(statusList[index].TargetSetName);

				var tweenList = statusList[index].Apply();
				AddTweenListDic(statusList[index].TargetSetName, tweenList);
				return true;
			}

			return false;
		}

		private void AddTweenListDic(string key, List<Tween> tweenList)
		{
			if (tweenListDic.ContainsKey(key) == false)
			{
				tweenListDic.Add(key, null);
			}

			// Replaces, without killing, any list already stored; callers kill first.
			tweenListDic[key] = tweenList;
		}

		private void KillTween(string targetSetName)
		{
			if (tweenListDic.ContainsKey(targetSetName) == false)
				return;

			if (tweenListDic[targetSetName] == null)
				return;

			foreach (var tweenItem in tweenListDic[targetSetName])
			{
				// Tweens are paused, then killed, and the key is cleared so a second call does
				// nothing.
				tweenItem.Pause().Kill();
			}
			tweenListDic[targetSetName] = null;
		}
	}
}
