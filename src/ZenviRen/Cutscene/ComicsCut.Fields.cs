using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    public partial class ComicsCut
    {
        RectTransform rectTransform;
        /// <summary>
        /// The black overlay that dims the cut.
        /// </summary>
        Image image;
    }
}
