using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class SetPropertyGraphic
{
    private Graphic targetGraphic;

    /// <summary>
    /// The material instance handed to the graphic, with the overrides below applied on top of
    /// its base material.
    /// </summary>
    private Material modifiedMaterial;
    private bool needsToSetMaterialDirty;

    private readonly Dictionary<string, float> propertyFloat = new Dictionary<string, float>();
    private readonly Dictionary<string, Color> propertyColor = new Dictionary<string, Color>();
}
