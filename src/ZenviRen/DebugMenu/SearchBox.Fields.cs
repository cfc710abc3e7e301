using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DebugMenu
{
    partial class SearchBox
    {
        [SerializeField] InputField inputField;
        /// <summary>
        /// The result list (with AddCharacterSearchBoxContent).
        /// </summary>
        [SerializeField] GameObject scrollView;

        EvtaRel.PlayerNo targetPlayerNo;
        /// <summary>
        /// The names searched ("name:id"), those the text matches, and what a pick does.
        /// </summary>
        List<string> cardNames;
        List<string> searchResult;
        Action<string> onClickCallback;
    }
}
