/*
 * Recolors UI graphics by named color sets. Setting CurrentSet applies every set whose name
 * matches, and each ColorSet writes its color onto its target graphics. GetAllSets supplies the
 * inspector dropdown of choices.
 */
using EvtaRel;
using DG.Tweening;
using Melvezo;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public partial class ColorGroup : MonoBehaviour
{
    [System.Serializable]
    public partial class ColorSet
    {
        public ColorSet()
        {
            // Starts with an empty array so Apply has nothing to recolor until targets are
            // assigned.
            targets = new Graphic[0];
        }

        [ShowInInspector]
        public Color Color { get => color; set { color = value; } } 
        [ShowInInspector]
        public Graphic[] Targets { get => targets; set { targets = value; } }
        public void Apply()
        {
            if (targets == null) return;
            foreach (var target in targets)
            {
                target.color = color;
                if (!UnityEngine.Application.isPlaying)
                {
                    // 프리팹을 수정해서 바로 적용하기 위한 툴
                    target.SetActive(false);
                    target.SetActive(true);
                }
            }
        }
    }

    [ValueDropdown("GetAllSets"), ShowInInspector]
    public string CurrentSet { get { return currentSet; } set { currentSet = value; Apply(); } }
    public List<string> GetAllSets() // odin 을 사용하여 currentset 에지정되어 있는 문자열을 제공해주는 함수
    {
        // Builds the dropdown list from set names, skipping null sets and empty names and keeping
        // each name once.
        List<string> list = new List<string>();
        foreach (var colorSet in colorSets)
        {
            if (colorSet == null) continue;
            if (colorSet.Name.IsNullOrEmpty()) continue;
            list.AddIfNotExist(colorSet.Name);
        }
        return list;
    }
    [Button()]
    void Apply()
    {
        foreach (var colorSet in colorSets)
        {
            if (colorSet.Name == currentSet) colorSet.Apply();
        }
    }
}
