/*
 * The list item's thumbnail, loaded from the web through WebImageHelper.
 */
using UnityEngine;

namespace ZenviRen.UI
{
    public partial class VideoListItem
    {
        [SerializeField] WebImageHelper thumbnailImage;
    }
}
