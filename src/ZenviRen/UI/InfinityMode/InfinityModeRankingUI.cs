/*
 * Drives an infinity-mode ranking panel with My Rank, Top 100 and mode description tabs. The panel
 * hides itself in Awake and appears when an Initialize message arrives. That message supplies the
 * my-rank list and a rank-sorted top-100 map and picks the starting tab. Switching tabs fills each
 * scroll list on first use and scrolls it into place. Ending a drag on the top-100 list starts a
 * coroutine that waits for the list to rest at its bottom, then asks StoryModule for the ranks
 * after the last one shown and merges them in.
 */
using ZenviRen.Protocol;
using Melvezo;
using IxmeZa;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SELRINOR.Network;

namespace ZenviRen.UI.InfinityMode
{
    public partial class InfinityModeRankingUI : MVUIPartBehaviour
    {
        [Melvezo.SceneObject("./TabUI")]
        private ZenviRen.UI.Tab.TabUI tabUI;
        [Melvezo.SceneObject("./MyRankScrollRect")]
        private ZenviRen.UI.MVScrollRect myRankScrollRect;
        [Melvezo.SceneObject("./Top100ScrollRect")]
        private ZenviRen.UI.MVScrollRect top100ScrollRect;

        /// <summary>
        /// The index in myRankList of the player's own row, or 0 when no row is marked.
        /// </summary>
        private int myRankStartIndex;

        private List<InfinityModeRankingScrollData> myRankList;
        /// <summary>
        /// Keyed by Rank, so Values come out in ascending rank order.
        /// </summary>
        private SortedDictionary<int, InfinityModeRankingScrollData> top100Ranks;

        /// <summary>
        /// At most one waiting coroutine runs at a time; a new drag cancels the previous one.
        /// </summary>
        private Chore AddTop100ListChore;


        /// <summary>
        /// MyRank-Top100-ModeDesc 순으로 나누었는데, TabUi쪽에서 해당 Index 번호를 참조해서 처리하니 해당 순서 번경시에 항상 UI의 Tab 순서와 맞춰줘야 안깨질듯.
        /// </summary>
        public enum Tab
        {
            MyRank,
            Top100,
            ModeDesc,
        }

        public class Initialize : MessageBase
        {
            public List<InfinityModeRankingScrollData> MyRankList;
            public List<InfinityModeRankingScrollData> Top100RankList;
        }

        protected override void Awake()
        {
            base.Awake();
            myRankScrollRect.Init();
            top100ScrollRect.Init();
            // Each drag end restarts the wait for the list to settle at its bottom.
            top100ScrollRect.onEndDrag = () =>
            {
                if (AddTop100ListChore != null)
                {
                    AddTop100ListChore.Cancel();
                }
                AddTop100ListChore = Chore.Execute(AddTop100List);
            };
            tabUI.onValueChange.AddListener(OnChangeTab);
            tabUI.ResetIndex();

            // The panel stays hidden until the Initialize handler shows it.
            gameObject.SetActive(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (AddTop100ListChore != null)
            {
                AddTop100ListChore.Cancel();
            }
        }


        [Handler]
        private void Handler(Initialize msg)
        {
            gameObject.SetActive(true);

            myRankList = msg.MyRankList;

            // 순위 데이터에서 '내 순위' 데이터가 되는 순위를 찾는다.
            myRankStartIndex = myRankList.FindIndex(data => data.IsMyRank);
            if (myRankStartIndex < 0)
            {
                myRankStartIndex = 0;
            }
            // ToDictionary throws if two rows share a Rank.
            var r = msg.Top100RankList.ToDictionary(x => x.Rank, x => x);

            //top100의 정렬을 보장해야 하기 때문에 SortedDictionary로 변환한다
            top100Ranks = new SortedDictionary<int, InfinityModeRankingScrollData>(r);
            
            // 2 and 0 are Tab.ModeDesc and Tab.MyRank, so with no my-rank rows the description tab
            // opens first.
            tabUI.SetIndex(msg.MyRankList.Count <= 0 ? 2 : 0, true);

            // MyRank 순위가 없을 경우 탭 비활성화
            tabUI.SetInteractable(0, msg.MyRankList.Count > 0);

			// Top100 순위 없을 경우 탭 비활성화
            tabUI.SetInteractable(1, msg.Top100RankList.Count > 0);
        }

        private void OnChangeTab(int index)
        {
            myRankScrollRect.SetActive(index == (int)Tab.MyRank);
            top100ScrollRect.SetActive(index == (int)Tab.Top100);
			ModeDescGroup.SetActive(index == (int)Tab.ModeDesc);

			switch ((Tab)index)
            {
                case Tab.MyRank:
                    // Data is set only while the list is empty, so later visits keep the existing
                    // rows.
                    if (myRankScrollRect.GetData().Count == 0)
                    {
                        myRankScrollRect.SetData(myRankList);
                    }
                    // The list centers on the player's row only when it has more than 8 rows.
                    if (myRankScrollRect.GetData().Count > 8)
                    {
                        myRankScrollRect.MoveToItem(myRankStartIndex, MVScrollRect.SnapPosition.Center, 0.5f);
                    }
                    break;

                case Tab.Top100:
                    if (top100ScrollRect.GetData().Count == 0)
                    {
                        top100ScrollRect.SetData(top100Ranks.Values.ToList());
                    }
                    if (top100ScrollRect.GetData().Count > 0)
                    {
                        top100ScrollRect.MoveToItem(0, MVScrollRect.SnapPosition.Front, .5f);
                    }
                    break;
                case Tab.ModeDesc:
                    
                    break;
            }
        }

        private IEnumerator AddTop100List()
        {
            var endDrag = false;
            // Polls every frame until the list has fully stopped at its bottom; if it stops
            // anywhere else, it keeps waiting until a new drag or OnDestroy cancels it.
            while (true)
            {
                if (top100ScrollRect.velocity == Vector2.zero)
                {
                    Vector2 contentPos = top100ScrollRect.content.anchoredPosition;
                    // True when the content has scrolled to its bottom: with a content height of
                    // 1000 and a viewport of 400, a y of 600 gives 1000 >= 1000.
                    if (contentPos.y + top100ScrollRect.viewport.rect.height >= top100ScrollRect.content.sizeDelta.y)
                    {
                        endDrag = true;
                    }
                    if (endDrag)
                    {
                        break;
                    }
                }
                yield return null;
            }
            if (top100Ranks == null)
            {
                yield break;
            }
            var currentLastRank = top100Ranks.Values.Last().Rank;
            var currentLastItem = top100ScrollRect.GetItemList().Last() as InfinityModeRankScrollItem;
            // The next request starts from the rank of the last item shown in the scroll list.
            var startRank = currentLastItem.Rank;
            // No request is made once the highest stored rank reaches 100.
            if (currentLastRank >= 100)
            {
                yield break;
            }

            var module = GameSystem.FindModule<StoryModule>();
            module.ReadTopInfinityRanking(startRank, (rankResult) =>
            {
                // Each result row looks up its user in userCaches by userId.
                var rankList = rankResult.result.Select(x => new InfinityModeRankingScrollData(x, rankResult.userCaches[x.userId])).ToList();
                if (rankList.Any())
                {
                    var lastRank = rankList.Last().Rank;

                    // Rows are merged only when the reply reaches past the current last rank;
                    // AddOrUpdate overwrites rows with the same rank, and the list is refreshed
                    // from the sorted values.
                    if (lastRank > currentLastRank)
                    {
                        foreach (var data in rankList)
                        {
                            top100Ranks.AddOrUpdate(data.Rank, data);
                        }
                        top100ScrollRect.UpdateData(top100Ranks.Values.ToList());
                    }
                    top100ScrollRect.StopMovement();
                }

            });
        }
    }
}
