/*
 * Builds and drives a shop screen in which each shop type gets one ShopItemGroup inside a vertical
 * scroll list, and all changes arrive as dispatched messages. The add, update, remove and clear
 * handlers keep the shopItemGroups dictionary and the scroll content's children in step. After
 * most changes they toggle the ContentSizeFitter so the content height is recomputed.
 * MoveToCategory tweens the list to a group while an input block covers it, and other messages
 * show or hide that block. Queries return an item's hierarchy path or wait until a shop type has
 * been registered.
 */
using ZenviRen.UI.Modal;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static ZenviRen.Presentation.SceneTransition;

namespace ZenviRen.UI.Shop
{
    public partial class ShopUI : MVUIPartBehaviour
    {
        [SceneObject("./ScrollRect")]
        MVScrollRect_V2 scrollRect;

        [SceneObject("./ScrollRect/Viewport/Content")]
        ContentSizeFitter scrollRectSizeFitter;

        [SceneObject("./TopInfomation/MailButton")]
        [HideInInspector] public readonly Button MailButton;

        const string PREFAB_PATH = "Prefabs/UI/";
        const string PREFAB_NAME = "ShopItemGroup";

        /// <summary>
        /// Keyed by shop type. Dictionary.Add throws on a duplicate key, so each type can be added
        /// only once until it is removed or cleared.
        /// </summary>
        Dictionary<string, ShopItemGroup> shopItemGroups = new Dictionary<string, ShopItemGroup>();

        /// <summary>
        /// Seconds, shared by the black cover fade and the category scroll tween.
        /// </summary>
        readonly float MOVE_TO_DURATION = 0.5f;

        [SceneObject("./BlackCover")]
        Image blackCover;

        /// <summary>
        /// Shared payload for both the add and update messages, which feed it to InitTitle and
        /// InitItemList in the same way.
        /// </summary>
        public class ShopGroupMessage : MessageBase
        {
            public string ShopType { get; set; }
            public List<ShopItemUIData> DataList { get; set; }
            public ShopItemGroup.RefreshData Refresh { get; set; }
            public string Comment;
            public string CostType;
        }

        public class AddShopGroup : ShopGroupMessage
        {
        }

        public class UpdateShopGroup : ShopGroupMessage
        {
        }

        public class RemoveShopGroup : MessageBase
        {
            public string ShopType { get; set; }
        }

        public class ClearShopGroup : MessageBase { }


        public class MoveToCategory : MessageBase
        {
            public string ShopType;
        }

        public class FindShopItemPathByName : QueryBase
        {
            public string Name;
            [QueryReply] public string Path;
        }

        public class AskShopItemExist : SuccessRequestBase
        {
            public string ShopType;
        }

        public class EnableInputBlock : MessageBase { }
        public class DisableInputBlock : MessageBase { };

        public class AddBannerGroup : MessageBase
        {
            public string BannerPath;
        }

        public ShopUI()
        {
        }

        /// <summary>
        /// Call once before the mail button is used, since each call adds another listener and one
        /// click would then open the popup once per call.
        /// </summary>
        public void Init()
        {
            MailButton.onClick.AddListener(() =>
            {
                new ModalModule.OpenMailBoxPopup().Dispatch();

                Sound.SoundModule.PlayUISound(Sound.UISound.Click, MailButton.gameObject);
            });
        }

        [Handler]
        void Handler(CompletedTransition msg)
        {
            // Any fade still running on the cover is killed first so two fades never fight. The
            // cover is deactivated only after it is fully transparent.
            ActiveTweenPool.Instance.Kill(blackCover.GetHashCode());
            var fadeOut = blackCover.DOFade(0, MOVE_TO_DURATION).OnComplete(() =>
            {
                blackCover.SetActive(false);
            });

            ActiveTweenPool.Instance.Add(blackCover.GetHashCode(), fadeOut);
        }

        [Handler]
        void Handler(AddShopGroup msg)
        {
            // Parented under the scroll content, so groups appear in the order their AddShopGroup
            // messages arrive.
            var group = UnityEngine.Object.Instantiate(BundleResources.Load<ShopItemGroup>(PREFAB_PATH + PREFAB_NAME), scrollRect.content.transform);
            group.InitTitle(msg.ShopType, msg.Comment, msg.Refresh, msg.CostType);
            group.InitItemList(msg.ShopType, msg.DataList);
            // Unity names the instance with a "(Clone)" suffix, so shop type "Daily" gives
            // "ShopItemGroup(Clone)_Daily".
            group.name += "_" + msg.ShopType;

            shopItemGroups.Add(msg.ShopType, group);

            // Turning the fitter off and on forces it to recalculate the content size for the
            // changed children.
            scrollRectSizeFitter.enabled = false;
            scrollRectSizeFitter.enabled = true;
        }

        [Handler]
        void Handler(UpdateShopGroup msg)
        {
            if (shopItemGroups.ContainsKey(msg.ShopType))
            {
                var group = shopItemGroups[msg.ShopType];
                group.InitTitle(msg.ShopType, msg.Comment, msg.Refresh, msg.CostType);
                group.InitItemList(msg.ShopType, msg.DataList);
                group.name += "_" + msg.ShopType;

                scrollRectSizeFitter.enabled = false;
                scrollRectSizeFitter.enabled = true;
            }
            else
            {
                // An unknown shop type is only logged, and no group is created.
                Debug.LogError($"<UI> {this.GetType().Name} {name} UpdateShopGroup : 등록된 키가 없습니다");
            }
        }

        [Handler]
        void Handler(RemoveShopGroup msg)
        {
            if (shopItemGroups.ContainsKey(msg.ShopType))
            {
                var group = shopItemGroups[msg.ShopType];
                // Detaching the group first takes it out of the layout, so the size refresh below
                // no longer counts it.
                group.transform.SetParent(null);
                group.DestroySelf();

                shopItemGroups.Remove(msg.ShopType);

                scrollRectSizeFitter.enabled = false;
                scrollRectSizeFitter.enabled = true;
            }
            else
            {
                Debug.LogError($"<UI> {this.GetType().Name} {name} RemoveShopGroup : 등록된 키가 없습니다");
            }
        }

        [Handler]
        void Handler(ClearShopGroup msg)
        {
            // Groups tracked in the dictionary are destroyed first. ClearChildren then removes
            // everything else under the content, including untracked banners from AddBannerGroup.
            foreach (var group in shopItemGroups)
                group.Value.DestroySelf();
            shopItemGroups.Clear();

            scrollRect.content.ClearChildren();
        }

        [Handler]
        void Handler(MoveToCategory msg)
        {
            if (shopItemGroups.ContainsKey(msg.ShopType))
            {
                var group = shopItemGroups[msg.ShopType];

                float maxPosY = 0;
                float topMargin = 0;

                // Example: a group at y = -800 with top padding 20 gives a target of 780. If the
                // content is 2000 high and the viewport 600, maxHeight is 1400, so 780 is used. A
                // group at -1900 would give 1880, which is clamped to 1400 so the list never
                // scrolls past its end.
                maxPosY = group.GetComponent<RectTransform>().localPosition.y;
                topMargin = scrollRect.content.GetComponent<VerticalLayoutGroup>().padding.top;
                float maxHeight = scrollRect.content.rect.height - scrollRect.viewport.rect.height;

                Tweener tweener = scrollRect.content.DOAnchorPosY(Mathf.Min(((maxPosY + topMargin) * -1), maxHeight), MOVE_TO_DURATION)
                    .SetEase(Ease.InOutCubic)
                    .OnStart(() =>
                    {
                        // The ScrollRect is disabled during the tween so dragging or inertia
                        // cannot fight it, and the input block stops taps until the tween
                        // completes.
                        scrollRect.enabled = false;
                        inputBlock.SetActive(true);
                    })
                    .OnComplete(() =>
                    {
                        scrollRect.enabled = true;
                        inputBlock.SetActive(false);
                    });

                // Keyed on this component's hash, which is separate from the cover fade's key.
                ActiveTweenPool.Instance.Add(this.GetHashCode(), tweener);
            }
            else
            {
                Debug.LogError($"<UI> {this.GetType().Name} {name} MoveToCategory : 등록된 키가 없습니다");
            }
        }

        [Handler]
        void Handler(EnableInputBlock msg)
        {
            inputBlock.SetActive(true);
        }

        [Handler]
        void OnHandle(ShopMessage.CompleteBuyShopItem msg)
        {
            // A finished purchase hides the input block, the same as DisableInputBlock does.
            inputBlock.SetActive(false);
        }

        [Handler]
        void Handler(DisableInputBlock msg)
        {
            inputBlock.SetActive(false);
        }

        [Handler]
        bool Handler(FindShopItemPathByName msg)
        {
            // Groups are searched in dictionary order, and the first match wins. If no group has
            // the item, the method returns false and Path stays unset.
            foreach (var group in shopItemGroups)
            {
                var target = group.Value as ShopItemGroup;
                var item = target.FindItemByName(msg.Name);

                if (item != null)
                {
                    var path = "/" + item.name;

                    // The loop walks up to the root, so item "Buy" under "Group" under "Canvas"
                    // gives "/Canvas/Group/Buy".
                    while (item.transform.parent != null)
                    {
                        item = item.transform.parent.gameObject;
                        path = "/" + item.name + path;
                    }

                    msg.Path = path;
                    return true;
                }
            }

            return false;
        }

        [RequestHandler]
        IEnumerator Handler(AskShopItemExist request)
        {
            // Polls once per frame and replies true once the type is registered. It never replies
            // false, so the request stays pending until a matching AddShopGroup arrives.
            while (true)
            {
                if (shopItemGroups != null && shopItemGroups.ContainsKey(request.ShopType))
                {
                    yield return request.ReplyResult(true);
                    yield break;
                }

                yield return null;
            }
        }

        [Handler]
        void Handler(AddBannerGroup msg)
        {
            // A null or empty path is ignored, and a load that returns null adds nothing.
            if (msg.BannerPath.IsNullOrEmpty())
                return;

            var go = BundleResources.Load<GameObject>(msg.BannerPath);

            // Banners go after the existing groups at the end of the content and are not tracked
            // in shopItemGroups.
            if (go != null)
                UnityEngine.Object.Instantiate(go, scrollRect.content.transform);
        }
    }
}
