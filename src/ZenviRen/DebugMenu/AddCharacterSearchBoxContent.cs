using System;
using System.Collections.Generic;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DebugMenu
{
    /// <summary>
    /// The search box's result list: a row (SearchResultContent) for each name, in order; a
    /// row's click hands its name to the callback.
    /// </summary>
    public class AddCharacterSearchBoxContent : MonoBehaviour
    {
        [SerializeField] GameObject contentPrefab;
        [SerializeField] Transform content;

        public void UpdateNames(List<string> names, Action<string> onClickCallback)
        {
            content.ClearChildren();
            foreach (var name in names)
            {
                var row = Instantiate(contentPrefab, content, false);
                row.name = name;
                var result = row.GetComponent<SearchResultContent>();
                result.SetName(name);
                result.OnClickCallback = onClickCallback;
            }
        }
    }
}
