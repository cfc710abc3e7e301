/*
 * Builds a standalone UI image object for a random box's pack and wraps it. The constructor
 * chooses the sprite from the shop item's first product, and the other methods parent, size, show,
 * hide or destroy that object.
 */
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using static ZenviRen.Data.DB;

namespace ZenviRen.UI.Shop
{
    /// <summary>
    /// The picture of a random box's pack (the box of the pack's shop item), as an image object.
    /// </summary>
    public class RandomBoxCardPackImage
    {
        private GameObject gameObject;

        public Image ImageComponent { get; private set; }

        public RandomBoxCardPackImage(string gameObjectName, RandomBoxCardPackData cardPackData)
        {
            gameObject = new GameObject(gameObjectName, typeof(RectTransform), typeof(Image));
            ImageComponent = gameObject.GetComponent<Image>();

            ShopItemData shopItemData;
            // The sprite stays unset if the data or key is null, the key is not in the shop data,
            // or the item has no first product.
            if (cardPackData != null && cardPackData.RandomBoxKey != null
                && ShopItemDataRepository.Data.TryGetValue(cardPackData.RandomBoxKey, out shopItemData) && shopItemData.GetFirst() != null)
            {
                var product = shopItemData.GetFirst();
                var randomBoxData = RandomBoxDataRepository.GetRandomBoxData(product.Name);
                // The random box's own image is used if it is non-empty; otherwise the product's
                // image.
                ImageComponent.sprite = BundleResources.Load<Sprite>(randomBoxData != null && !string.IsNullOrEmpty(randomBoxData.Image) ? randomBoxData.Image : product.Image);
            }
        }

        public void SetParent(Transform parent)
        {
            gameObject.transform.SetParent(parent, false);
        }

        public void SetSize(Vector2 size)
        {
            ImageComponent.rectTransform.sizeDelta = size;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void DestroySelf()
        {
            Object.Destroy(gameObject);
        }
    }
}
