using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ColorGroup
{
    public partial class ColorSet
    {
        /// <summary>
        /// The set's name, chosen through CurrentSet; its color goes to every target graphic.
        /// </summary>
        public string Name;
        [SerializeField] private Color color = Color.white;
        [SerializeField] private Graphic[] targets;
    }

    [SerializeField] private List<ColorSet> colorSets = new List<ColorSet>();
    [SerializeField] private string currentSet;
}
