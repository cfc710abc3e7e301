/*
 * One row of a search result list. Awake takes the Text in the first child of the first child.
 * SetName and GetName use that Text. A click passes the displayed text to OnClickCallback, which
 * must be set before the row is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Melvezo;
using ZenviRen.Localization;

namespace ZenviRen.DebugMenu
{
    partial class SearchResultContent : MonoBehaviour
    {
        public Action<string> OnClickCallback { get; set; }

        public void Awake()
        {
            Transform contentPanel = gameObject.transform.GetChild(0);
            Transform buttonTransform = contentPanel.transform.GetChild(0);

            characterName = buttonTransform.GetComponent<Text>();
        }

        public void SetName(string inputName)
        {
            characterName.CheckDefaultFont().text = inputName;
        }

        public void OnClick()
        {
            OnClickCallback(characterName.text);
        }

        public string GetName()
        {
            return characterName.text;
        }
    }
}
