using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    public partial class ComicsBookModule
    {
        /// <summary>
        /// The book: every ComicsPage under it, in hierarchy order, is a page.
        /// </summary>
        [SceneObject("Root/ComicsCanvas/ComicsBook")]
        GameObject comicsBookGameObject;

        /// <summary>
        /// The screen-wide button a touch turns the page with (its messages are filtered "Next").
        /// </summary>
        [SceneObject("UICanvas/Next")]
        GameObject touchAreaButton;

        [SceneObject("UICanvas/AskSkipComics")]
        GameObject skipComicsButton;

        [SceneObject("UICanvas/BottomButtons/ChangeViewButton")]
        Button changeViewButton;

        List<ComicsPage> pages;
    }
}
