using Melvezo;
using UnityEngine;

namespace ZenviRen
{
    partial class DuelLogModule
    {
        [SceneObject("DuelLogCanvas/ToggleDuelLog")]
        GameObject toggleDuelLogButton;

        [SceneObject("DuelLogCanvas/ScrollView")]
        GameObject scrollView;

        [SceneObject("DuelLogCanvas/BackButton")]
        GameObject backButton;

        [SceneObject("DuelLogCanvas/TitleText")]
        GameObject titleText;

        /// <summary>
        /// The template of a log line, copied for each entry.
        /// </summary>
        [SceneObject("DuelLogCanvas/ScrollView/Content/Text")]
        GameObject textGameObject;
    }
}
