/*
 * A scroll view that draws list data through a fixed set of placeholder slots and a small pool of
 * reusable item views. SetData and UpdateData resize the slot list to one slot per data entry and
 * work out the content bounds. Scrolling, dragging and tweens then call UpdateItem, which moves
 * pooled items into the slots that overlap the viewport. MoveToItem places a chosen index at the
 * front, center or back of the view. SnapToItem picks that index after a tap or drag. Init must
 * run first, because it creates the pool and caches the slot, spacing and padding sizes.
 */
using Melvezo;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;

namespace ZenviRen.UI
{
	public partial class MVScrollRect : ScrollRect, IPointerDownHandler, IPointerUpHandler
	{
		/// <summary>
		/// Snapshot passed to every visible item after each refresh; the same instance is refilled
		/// on every update, so its values change after each call.
		/// </summary>
		public class ScrollUpdateData
		{
			public ScrollRect ScrollRect { get; private set; }
			public int MinUsedIndex { get; private set; }
			public int MaxUsedIndex { get; private set; }
			public int SnapedIndex { get; private set; }
			public float Spacing { get; private set; }
			public Vector2 SlotSize { get; private set; }

			public void SetData( ScrollRect scrollRect, int minUsedIndex, int maxUsedIndex, int snapedIndex, float spacing, Vector2 slotSize )
			{
				ScrollRect = scrollRect;
				MinUsedIndex = minUsedIndex;
				MaxUsedIndex = maxUsedIndex;
				SnapedIndex = snapedIndex;
				Spacing = spacing;
				SlotSize = slotSize;
			}
		}

		public enum SnapPosition
		{
			Front = 0,
			Center = 1,
			Back = 2,
		}

		/// <summary>
		/// Its spacing and padding feed the content size and item offsets, so they must match the
		/// layout group that positions the slots.
		/// </summary>
		[SerializeField] HorizontalOrVerticalLayoutGroup contentLayoutGroup;
		[SerializeField] bool isDrawAll;
		[SerializeField] bool snapToItem;
		[SerializeField] SnapPosition snapPosition;
		/// <summary>
		/// Index chosen by UpdateSnapedIndex from the visible items, then changed by SnapToItem to
		/// pick the drag target.
		/// </summary>
		int snapedIndex;
		[SerializeField] bool touchIsStop = true;
		[SerializeField] float speedRate = 1f;

		[SerializeField] int minItemCount = 1;
		public int MinItemCount
		{
			get { return minItemCount; }
		}
		/// <summary>
		/// Last valid data index, -1 while no data is set; MoveToItem clamps to it.
		/// </summary>
		int maxIndex = -1;

		/// <summary>
		/// Lowest and highest Index among items currently shown, -1 until any item has been shown.
		/// </summary>
		int minUsedIndex = -1;
		int maxUsedIndex = -1;

		/// <summary>
		/// Index most recently requested by MoveToItem; snapping steps one slot away from it.
		/// </summary>
		int targetIndex;
		readonly Vector2 MAX_VALUE = Vector2.one * float.MaxValue;
		/// <summary>
		/// Holds MAX_VALUE when no drag is in progress; OnPointerUp and SnapToItem test for that
		/// sentinel.
		/// </summary>
		Vector2 dragStartPos = Vector2.one * float.MaxValue;
		Vector3 beforeContentPos = Vector3.zero;
		/// <summary>
		/// Spacing, padding and slotSize keep y negated, so adding them moves down the list; with
		/// spacing 10 this holds (10, -10).
		/// </summary>
		Vector2 spacing;
		Vector2 padding;
		Vector2 viewPos;
		Vector2 contentPos;
		Vector2 contentMinPos;
		Vector2 contentMaxPos;
		Vector2 slotSize;
		float dragStartTime;

		Tweener contentTween;

		ScrollUpdateData scrollUpdateData = new ScrollUpdateData();

		[Serializable]
		public class ScrollRectIntEvent : UnityEvent<int>
		{
		}
		ScrollRectIntEvent _onIndexChanged = new ScrollRectIntEvent();
		public ScrollRectIntEvent onIndexChanged
		{
			set { _onIndexChanged = value; }
			get { return _onIndexChanged; }
		}

		Action _onEndDrag;
		public Action onEndDrag
		{
			set { _onEndDrag = value; }
			get { return _onEndDrag; }
		}

		List<ScrollItem> itemList = new List<ScrollItem>();
		/// <summary>
		/// Hidden items waiting for reuse; UpdateItem takes from here before creating a new
		/// itemSample copy.
		/// </summary>
		Queue<ScrollItem> ItemPool;
		List<IScrollItemData> dataList = new List<IScrollItemData>();

		protected override void Awake()
		{
			base.Awake();

			if (GameSystem.IsInitialized)
			{
				GameSystem.RegisterObject(this, null);
			}

			// Any scroll-driven position change refreshes which slots hold items.
			onValueChanged.AddListener((vec2) =>
			{
				UpdateItem();
			});
		}

		protected override void OnDestroy()
		{
			if (GameSystem.IsInitialized)
			{
				GameSystem.UnregisterObject(this, null);
			}
		}

		/// <summary>
		/// Start position and time are read by SnapToItem to measure drag distance and speed.
		/// </summary>
		public override void OnBeginDrag( PointerEventData eventData )
		{
			if (touchIsStop)
			{
				StopMovement();
			}
			base.OnBeginDrag(eventData);

			dragStartPos = content.localPosition;
			dragStartTime = Time.time;
		}

		public override void OnEndDrag( PointerEventData eventData )
		{
			base.OnEndDrag(eventData);

			SnapToItem();
			// Resetting to the sentinel marks the drag as finished for OnPointerUp and later
			// snaps.
			dragStartPos = MAX_VALUE;

			onEndDrag?.Invoke();
		}

		public virtual void OnPointerDown( PointerEventData eventData )
		{
			if (touchIsStop)
			{
				StopMovement();
			}
			UpdateItem();
		}

		/// <summary>
		/// A tap that never started a drag leaves dragStartPos at MAX_VALUE, so the snap happens
		/// here; a drag snaps from OnEndDrag instead.
		/// </summary>
		public virtual void OnPointerUp( PointerEventData eventData )
		{
			if (touchIsStop && dragStartPos == MAX_VALUE)
			{
				SnapToItem();
			}
		}

		/// <summary>
		/// Refreshes whenever content's local position differs from last frame's, whatever moved
		/// it.
		/// </summary>
		protected override void LateUpdate()
		{
			base.LateUpdate();

			if (content != null && beforeContentPos != content.localPosition)
			{
				beforeContentPos = content.localPosition;
				UpdateItem();
			}
		}

		public override void StopMovement()
		{
			base.StopMovement();
			StopTweener();
		}

		public void Init()
		{
			if (slotList == null)
			{
				slotList = new List<GameObject>();
			}

			if (ItemPool == null)
			{
				ItemPool = new Queue<ScrollItem>();
			}

			// Items go back to the pool under content before the data is cleared, so no slot keeps
			// a stale item.
			itemList.ForEach(item =>
			{
				item.transform.SetParent(content);
				item.SetActive(false);
				ItemPool.Enqueue(item);
			});
			itemList.Clear();
			dataList.Clear();

			slotRect = (slotSample.transform as RectTransform).rect;
			// UI y grows upward while slots stack downward, so height is negated; a 100x80 slot
			// gives (100, -80).
			slotSize = new Vector2(slotRect.width, -slotRect.height);
			spacing = new Vector2(1f, -1f) * contentLayoutGroup.spacing;
			padding = new Vector2(contentLayoutGroup.padding.left, -contentLayoutGroup.padding.top);
			// This is the offset from the viewport pivot to its center, in the same sign
			// convention as slotSize. A 400x300 viewport with pivot (0, 1) gives (200, -150).
			viewPos = new Vector2(viewRect.rect.width * (0.5f - viewRect.pivot.x), viewRect.rect.height * (0.5f - viewRect.pivot.y));
		}

		public List<ScrollItem> GetItemList()
		{
			return itemList;
		}

		public List<IScrollItemData> GetData()
		{
			return dataList;
		}

		/// <summary>
		/// Rebuilds the slot list for new data, returning every shown item to the pool first, then
		/// jumps to startIndex.
		/// </summary>
		public void SetData<T>( List<T> dataList, float durtation = 0f, int startIndex = 0 ) where T : IScrollItemData
		{
			this.dataList.Clear();
			dataList.ForEach(data =>
			{
				this.dataList.Add(data);
			});
			maxIndex = this.dataList.Count - 1;

			// Content size from slot count. Horizontal example: 5 slots 100 wide, spacing 10,
			// padding 20+20 gives 500+40+40 = 580.
			var width = slotSize.x * dataList.Count + spacing.x * maxIndex + contentLayoutGroup.padding.left + contentLayoutGroup.padding.right;
			var height = -slotSize.y * dataList.Count - spacing.y * maxIndex + contentLayoutGroup.padding.bottom + contentLayoutGroup.padding.top;
			// Offset of the content's top-left corner from its pivot; pivot (0.5, 1) and width 580
			// gives x = 290.
			contentPos = new Vector2(width * content.pivot.x, -height * (1f - content.pivot.y));
			// When content is larger than the viewport these are the scroll limits; otherwise the
			// same two expressions are swapped between min and max.
			if ((horizontal && width > viewRect.rect.width) || (vertical && height > viewRect.rect.height))
			{
				contentMinPos = new Vector2((width * (content.pivot.x - 1f)) + (viewRect.rect.width * 0.5f), (height * (content.pivot.y - 1f)) + (viewRect.rect.height * 0.5f));
				contentMaxPos = new Vector2((width * content.pivot.x) - (viewRect.rect.width * 0.5f), (height * content.pivot.y) - (viewRect.rect.height * 0.5f));
			}
			else
			{
				contentMinPos = new Vector2((width * content.pivot.x) - (viewRect.rect.width * 0.5f), (height * content.pivot.y) - (viewRect.rect.height * 0.5f));
				contentMaxPos = new Vector2((width * (content.pivot.x - 1f)) + (viewRect.rect.width * 0.5f), (height * (content.pivot.y - 1f)) + (viewRect.rect.height * 0.5f));
			}

			while (itemList.Count != 0)
			{
				var item = itemList[0];
				item.transform.SetParent(content);
				item.SetActive(false);
				itemList.Remove(item);
				ItemPool.Enqueue(item);
			}

			// Removes count - maxIndex slots from the front; with 10 slots and 5 items (maxIndex
			// 4) six go, leaving 4, and the next loop adds one back to reach 5.
			var count = slotList.Count;
			for (int i = 0; i < count - maxIndex && slotList.Count > 0; i++)
			{
				var slot = slotList[0];
				slotList.Remove(slot);
				DestroyObject(slot);
			}

			// Adds slots until there are maxIndex + 1; with no data maxIndex is -1 and nothing is
			// added.
			count = slotList.Count;
			for (int i = 0; i <= maxIndex - count; i++)
			{
				var go = Instantiate(slotSample, content);
				go.SetActive(true);
				slotList.Add(go);
			}
			// Slot names follow their list position, which is also each slot's data index.
			for (int i = 0; i < slotList.Count; i++)
			{
				slotList[i].name = i.ToString();
			}

			if (dataList.Count == 0)
			{
				return;
			}

			// Runs before the coroutine, so content is already placed when items are drawn a frame
			// later.
			MoveToItem(startIndex, durtation);

			Chore.Execute(IUpdateItem());

		}

		/// <summary>
		/// Like SetData but keeps the scroll position and items in surviving slots; slots are
		/// trimmed from the end, and their items are pooled before the slot is destroyed.
		/// </summary>
		public void UpdateData<T>( List<T> dataList ) where T : IScrollItemData
		{
			this.dataList.Clear();
			dataList.ForEach(data =>
			{
				this.dataList.Add(data);
			});
			maxIndex = this.dataList.Count - 1;

			var width = slotSize.x * dataList.Count + spacing.x * maxIndex + contentLayoutGroup.padding.left + contentLayoutGroup.padding.right;
			var height = -slotSize.y * dataList.Count - spacing.y * maxIndex + contentLayoutGroup.padding.bottom + contentLayoutGroup.padding.top;
			contentPos = new Vector2(width * content.pivot.x, -height * (1f - content.pivot.y));
			if ((horizontal && width > viewRect.rect.width) || (vertical && height > viewRect.rect.height))
			{
				contentMinPos = new Vector2((width * (content.pivot.x - 1f)) + (viewRect.rect.width * 0.5f), (height * (content.pivot.y - 1f)) + (viewRect.rect.height * 0.5f));
				contentMaxPos = new Vector2((width * content.pivot.x) - (viewRect.rect.width * 0.5f), (height * content.pivot.y) - (viewRect.rect.height * 0.5f));
			}
			else
			{
				contentMinPos = new Vector2((width * content.pivot.x) - (viewRect.rect.width * 0.5f), (height * content.pivot.y) - (viewRect.rect.height * 0.5f));
				contentMaxPos = new Vector2((width * (content.pivot.x - 1f)) + (viewRect.rect.width * 0.5f), (height * (content.pivot.y - 1f)) + (viewRect.rect.height * 0.5f));
			}

			var count = slotList.Count;
			for (int i = 0; i < count - maxIndex && slotList.Count > 0; i++)
			{
				var slot = slotList[slotList.Count - 1];
				slotList.Remove(slot);
				var slotItem = slot.GetComponentInChildren<ScrollItem>();
				if (slotItem != null)
				{
					slotItem.transform.SetParent(content);
					slotItem.SetActive(false);
					slotItem.Index = -1;
					itemList.Remove(slotItem);
					ItemPool.Enqueue(slotItem);
				}
				DestroyObject(slot);
			}

			count = slotList.Count;
			for (int i = 0; i <= maxIndex - count; i++)
			{
				var go = Instantiate(slotSample, content);
				go.SetActive(true);
				slotList.Add(go);
			}
			for (int i = 0; i < slotList.Count; i++)
			{
				slotList[i].name = i.ToString();
			}

			if (dataList.Count == 0)
			{
				return;
			}

			Chore.Execute(IUpdateItem());

		}

		/// <summary>
		/// Centers a horizontal row by left padding, with at least 40. Example: 800-wide viewport,
		/// 4 slots 150 wide, spacing 10 gives (800 - 640) / 2 = 80; with 6 slots the result is
		/// negative, so 40.
		/// </summary>
		public void SetAlignCenter()
		{
			var width = 0f;
			var itemSize = slotSample.GetComponent<RectTransform>().rect;
			width = (itemSize.width + spacing.x) * slotList.Count;

			var padding = (viewport.rect.width - width) / 2;
			content.GetComponent<HorizontalLayoutGroup>().padding.left = (int)Mathf.Max(padding, 40f);
		}

		public void MoveToItem( int index, float duration = 0.5f )
		{
			MoveToItem(index, snapPosition, duration, false);
		}

		/// <summary>
		/// Moves content so that index sits at snapPos, tweened when duration is above zero, and
		/// always fires onIndexChanged with the clamped index.
		/// </summary>
		public void MoveToItem( int index, SnapPosition snapPos, float duration = 0.5f, bool isForcedMove = false )
		{
			var clampIndex = Mathf.Clamp(index, 0, maxIndex);
			// A repeat request for the current nonzero target only re-fires the event; index 0
			// always moves, as does a forced move.
			if (clampIndex == targetIndex && targetIndex != 0 && !isForcedMove)
			{
				_onIndexChanged.Invoke(targetIndex);
				return;
			}
			StopMovement();
			targetIndex = clampIndex;

			// startPos is where the slot's top-left corner should land relative to the viewport
			// pivot: the view's front edge, half a slot before center, or one slot before the back
			// edge.
			var startPos = viewPos;
			switch (snapPos)
			{
				case SnapPosition.Front:
					startPos += new Vector2(viewRect.rect.width, -viewRect.rect.height) * -0.5f;
					break;
				case SnapPosition.Center:
					startPos -= slotSize * 0.5f;
					break;
				case SnapPosition.Back:
					startPos += new Vector2(viewRect.rect.width, -viewRect.rect.height) * 0.5f;
					startPos -= slotSize * 1f;
					break;
			}

			// Each index shifts by one slot plus spacing; horizontally with 100-wide slots and
			// spacing 10, index 3 moves content 330 further left.
			var pos = contentPos + startPos - padding - (slotSize + spacing) * targetIndex;

			// Lower limit near the target, combined with contentMinPos so that short lists can
			// still reach the last items.
			var _min = new Vector2(viewRect.rect.width, -viewRect.rect.height) * -0.5f;
			_min -= (slotSize + spacing) * targetIndex;
			var min_X = Mathf.Max(contentMinPos.x, _min.x);
			var min_Y = Mathf.Min(contentMinPos.y, _min.y);
			if (horizontal)
			{
				pos.y = content.localPosition.y;
				pos.x = Mathf.Clamp(pos.x, min_X, contentMaxPos.x);
			}
			if (vertical)
			{
				pos.x = content.localPosition.x;
				pos.y = Mathf.Clamp(pos.y, min_Y, contentMaxPos.y);

				// Past the end of a vertical list the jump happens at once, without a tween.
				var lastItemSaveVec2 = content.GetComponent<RectTransform>().rect.height - transform.GetComponent<RectTransform>().rect.height * 0.5f;
				if (pos.y > lastItemSaveVec2)
				{
					duration = 0f;
				}
			}

			// The tween's completion refreshes items once more after the last LateUpdate check.
			if (duration > 0f)
			{
				contentTween.Kill();
				contentTween = content.DOLocalMove(pos, duration).SetEase(Ease.OutExpo);
				contentTween.OnComplete(() =>
				{
					UpdateItem();
				});
				contentTween.Play();
			}
			else
			{
				content.localPosition = pos;
				UpdateItem(isForcedMove);
			}

			_onIndexChanged.Invoke(targetIndex);
		}

		public void MoveToNextItem()
		{
			MoveToItem(targetIndex + 1, 0.5f);
		}

		public void MoveToPrevItem()
		{
			MoveToItem(targetIndex - 1, 0.5f);
		}

		/// <summary>
		/// Waits one frame so slots created in the same call have their layout positions before
		/// they are tested against the viewport.
		/// </summary>
		IEnumerator IUpdateItem()
		{
			yield return null;
			if (isDrawAll)
			{
				DrawAllItem();
			}
			else
			{
				UpdateItem();
			}
		}

		/// <summary>
		/// Re-pushes data to shown items by their stored Index; each Index must still be inside
		/// dataList.
		/// </summary>
		public void UpdateItemList()
		{
			for (int i = 0; i < itemList.Count; i++)
			{
				var idx = itemList[i].Index;
				itemList[i].SetData(dataList[idx]);
			}
		}

		/// <summary>
		/// Virtualizes the list: each slot whose rect, offset by slot and content positions,
		/// overlaps the viewport gets an item, and the others give theirs back to the pool.
		/// </summary>
		void UpdateItem( bool isForcedMove = false )
		{
			if (isDrawAll)
			{
				return;
			}

			if (slotList == null)
			{
				return;
			}

			for (int i = 0; i < slotList.Count; i++)
			{
				var slot = slotList[i];
				if (slot == null)
				{
					continue;
				}

				var trans = slot.transform as RectTransform;
				if (trans == null)
				{
					continue;
				}

				var rect = trans.rect;
				rect.position += ((Vector2)slot.transform.localPosition + (Vector2)content.localPosition);

				var item = slot.GetComponentInChildren<ScrollItem>();
				bool isActive;
				isActive = viewRect.rect.Overlaps(rect);

				if (!isActive)
				{
					// A forced move keeps off-screen items attached, so a jump does not drop items
					// that are still needed.
					if (item != null && !isForcedMove)
					{
						item.SetActive(false);
						item.transform.SetParent(content);
						item.Index = -1;
						itemList.Remove(item);
						ItemPool.Enqueue(item);
					}
				}
				else
				{
					// Slots that already hold an item keep it and its data; only empty ones are
					// filled from dataList by slot index.
					if (item == null)
					{
						if (ItemPool.Count > 0)
						{
							item = ItemPool.Dequeue();
						}
						else
						{
							item = Instantiate(itemSample, content).GetComponent<ScrollItem>();
						}
						item.Index = i;
						item.transform.SetParent(slotList[i].transform);
						item.SetActive(true);
						item.transform.localPosition = Vector3.zero;
						item.SetData(dataList[i]);
						itemList.Add(item);
					}
				}
			}

			// Sorting by Index makes the first and last entries the visible range; with an empty
			// list the previous range stays.
			if (itemList.Count > 0)
			{
				itemList.Sort((a, b) => a.Index.CompareTo(b.Index));
				minUsedIndex = itemList[0].Index;
				maxUsedIndex = itemList[itemList.Count - 1].Index;
			}

			UpdateSnapedIndex();

			var slotRT = slotSample.transform as RectTransform;
			// Spacing here is the raw layout value, not the signed field, and the size is the
			// sample slot's rect size.
			scrollUpdateData.SetData(this, minUsedIndex, maxUsedIndex, snapedIndex, contentLayoutGroup.spacing, slotRT != null ? slotRT.rect.size : Vector2.zero);
			itemList.ForEach(item =>
			{
				item.UpdateItem(scrollUpdateData);
			});
		}

		/// <summary>
		/// Front and Back take the edge visible item. Center takes the middle of an odd range, such
		/// as 3..7 giving 5.
		/// </summary>
		void UpdateSnapedIndex()
		{
			switch (snapPosition)
			{
				case SnapPosition.Front:
					snapedIndex = minUsedIndex;
					break;
				case SnapPosition.Center:
					// With an even count of visible items there is no single middle, so the one of
					// the two central items nearer the viewport center wins.
					if (itemList.Count > 0 && itemList.Count % 2 == 0)
					{
						var aaIndex = Mathf.Clamp(itemList.Count / 2 - 1, 0, itemList.Count - 1);
						var bbIndex = Mathf.Clamp(itemList.Count / 2, 0, itemList.Count - 1);

						var referencePos = viewRect.rect.position + viewRect.rect.size * 0.5f;
						var firstIndex = itemList[aaIndex].Index;
						var firstItem = slotList[firstIndex].transform as RectTransform;
						var aaPos = firstItem.rect.position + firstItem.rect.size * 0.5f + (Vector2)firstItem.localPosition + (Vector2)content.localPosition;
						var aaDistance = Vector2.Distance(referencePos, aaPos);

						var secondIndex = itemList[bbIndex].Index;
						var secondItem = slotList[secondIndex].transform as RectTransform;
						var bbPos = secondItem.rect.position + secondItem.rect.size * 0.5f + (Vector2)secondItem.localPosition + (Vector2)content.localPosition;
						var bbDistance = Vector2.Distance(referencePos, bbPos);

						snapedIndex = aaDistance < bbDistance ? firstIndex : secondIndex;
					}
					else
					{
						snapedIndex = (minUsedIndex + maxUsedIndex) / 2;
					}
					break;
				case SnapPosition.Back:
					snapedIndex = maxUsedIndex;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Fills every slot no matter where it is; UpdateItem returns early in this mode, so these
		/// items are never pooled by scrolling.
		/// </summary>
		void DrawAllItem( bool isForcedMove = false )
		{
			if (slotList == null)
			{
				return;
			}

			for (int i = 0; i < slotList.Count; i++)
			{
				var slot = slotList[i];
				var rect = (slot.transform as RectTransform).rect;
				rect.position += ((Vector2)slot.transform.localPosition + (Vector2)content.localPosition);

				var item = slot.GetComponentInChildren<ScrollItem>();

				if (item == null)
				{
					if (ItemPool.Count > 0)
					{
						item = ItemPool.Dequeue();
					}
					else
					{
						item = Instantiate(itemSample, content).GetComponent<ScrollItem>();
					}
					item.Index = i;
					item.transform.SetParent(slotList[i].transform);
					item.SetActive(true);
					item.transform.localPosition = Vector3.zero;
					item.SetData(dataList[i]);
					itemList.Add(item);
				}
			}

			if (itemList.Count > 0)
			{
				itemList.Sort((a, b) => a.Index.CompareTo(b.Index));
				minUsedIndex = itemList[0].Index;
				maxUsedIndex = itemList[itemList.Count - 1].Index;
			}

			UpdateSnapedIndex();
			scrollUpdateData.SetData(this, minUsedIndex, maxUsedIndex, snapedIndex, contentLayoutGroup.spacing, (slotSample.transform as RectTransform).rect.size);
			itemList.ForEach(item =>
			{
				item.UpdateItem(scrollUpdateData);
			});
		}

		/// <summary>
		/// Picks the index to settle on after a tap or drag and tweens to it, taking longer for
		/// larger jumps.
		/// </summary>
		void SnapToItem()
		{
			if (!snapToItem)
			{
				return;
			}

			// Positive distance means content moved left or up, which is toward later items.
			var distance = horizontal ? dragStartPos.x - content.localPosition.x : content.localPosition.y - dragStartPos.y;
			var count = horizontal ? slotRect.width : slotRect.height;

			var beforeSnapIndex = snapedIndex;
			// Elapsed time is rounded up to whole seconds, so a 0.3 s drag divides by 1.
			var speed = distance / Mathf.CeilToInt(Time.time - dragStartTime);
			// A drag shorter than one slot steps a single index from targetIndex in its direction.
			// After a tap, distance is measured from MAX_VALUE, so neither branch runs and the
			// index from UpdateSnapedIndex is used.
			if (Mathf.Abs(distance) < count)
			{
				if (distance > 0)
				{
					snapedIndex = targetIndex + 1;
				}
				else if (distance < 0)
				{
					snapedIndex = targetIndex - 1;
				}
			}
			else if (dragStartPos != MAX_VALUE && Mathf.Abs(speed * speedRate) > count)
			{
				// A fast flick jumps speed / slot size items; 500 units in under a second with
				// 100-unit slots adds 5.
				snapedIndex += (int)(speed / count);
			}
			snapedIndex = Mathf.Clamp(snapedIndex, 0, maxIndex);
			// Duration grows 0.125 s per index moved; jumping 5 items takes 0.75 + 0.625 = 1.375
			// s.
			MoveToItem(snapedIndex, snapPosition, 0.75f + Mathf.Abs(beforeSnapIndex - snapedIndex) * 0.125f);
		}

		/// <summary>
		/// Kills any running MoveToItem tween so a new touch or move does not compete with it.
		/// </summary>
		void StopTweener()
		{
			if (contentTween != null)
			{
				contentTween.Kill();
			}
		}
	}
}
