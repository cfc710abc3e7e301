/*
 * Shows one guild level row: its state, level, member cap, and the card requests for that level,
 * built up one card per frame. SetData fills the text at once, clears the old cards and restarts a
 * Chore that runs CreateItem. CreateItem waits until the row is active and keeps the card group
 * transparent while it fills.
 */
using ZenviRen.UI.StateSelector;
using Melvezo;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public partial class GuildLevelScrollItem : ScrollItem
    {
        [SceneObject("./")]
        private StateSelector_V3 selector;

        [SceneObject("./Text_GuildLV")]
        private Text levelText;

        [SceneObject("./Text_MaxMemberTitle/Text")]
        private Text memberMaxCountText;

        [SceneObject("./RequestCardGroup")]
        private Transform requestCardGroup;

        [SceneObject("./RequestCardGroup")]
        private CanvasGroup requestCardCanvasGroup;

        private GuildLevelScrollData data;

        //카드 출력
        private Chore createItemChore;

        public GuildLevelScrollItem() : base() { }

        protected override void Awake()
        {
            base.Awake();

            //카드 출력 초기화
            createItemChore = Chore.Create(CreateItem);
        }

        public override void SetData(IScrollItemData scrollData)
        {
            data = scrollData as GuildLevelScrollData;

            //상태
            selector.Set(data.IsMyGuild ? "CurrentGuildLV" : "OtherGuildLV");

            //레벨
            levelText.text = string.Format("Lv. {0}", data.GuildLevelData.Level);

            //길드 최대 인원수
            memberMaxCountText.text = data.GuildLevelData.MemberCount.ToString();

            //요청 카드 리스트
            requestCardGroup.ClearChildren();
            // Cancelling first stops a run begun by an earlier SetData from adding its cards to
            // the freshly cleared group; the null check covers SetData arriving before Awake has
            // created the Chore.
            if (createItemChore != null)
            {
                createItemChore.Cancel();
                createItemChore.Execute();
            }
        }

        private IEnumerator CreateItem()
        {
            while (!gameObject.activeInHierarchy)
                yield return null;

            requestCardCanvasGroup.alpha = 0.0f;
            for (int i = 0; i < data.GuildLevelData.CardRequestList.Count; i++)
            {
                // Only the final entry uses cardItemLast; with three requests, indices 0 and 1 get
                // cardItem and index 2 gets cardItemLast.
                var requestData = data.GuildLevelData.CardRequestList[i];

                //카드 프리팹
                var prefab = data.GuildLevelData.CardRequestList.Count - 1 != i ? cardItem : cardItemLast;

                //생성 및 부모 가져오기
                var hpBarInst = GameObject.Instantiate(prefab, requestCardGroup);
                hpBarInst.SetActive(true);

                yield return null;

                // Values are set a frame after instantiation; the state name is the rarity's enum
                // name, and the child Text shows the requested count.
                hpBarInst.GetComponent<StateSelector_V3>().Set(requestData.CardRarity.ToString());
                hpBarInst.FindChildByName<Text>("Text").text = requestData.Count.ToString();
            }
            yield return null;
            requestCardCanvasGroup.alpha = 1.0f;
        }
    }
}
