/*
 * Gives a UI Graphic its own copy of its material, with float and color shader properties
 * overridden by name. SetFloat and SetColor store values in dictionaries and raise a dirty flag.
 * Update then asks the Graphic to rebuild its material, and Unity's material-modifier pass calls
 * GetModifiedMaterial, which reapplies every stored value on top of the base material.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Graphic))]
public partial class SetPropertyGraphic : MonoBehaviour, IMaterialModifier
{
    void Update()
    {
        // However many setters ran since the last Update, SetMaterialDirty is called at most once
        // per frame.
        if (!needsToSetMaterialDirty)
            return;

        if (targetGraphic != null)
        {
            targetGraphic.SetMaterialDirty();
            // The flag clears only once a Graphic exists; until then it stays set and Update
            // retries every frame.
            needsToSetMaterialDirty = false;
        }
    }

    public void SetFloat(string propertyName, float value)
    {
        // The setters are the only place shown that fills targetGraphic, so Update has nothing to
        // mark dirty until one of them has run.
        if (targetGraphic == null)
            targetGraphic = transform.GetComponent<Graphic>();

        if (propertyFloat.ContainsKey(propertyName) == true)
        {
            // A value within Approximately's tolerance of the stored one does not force a rebuild.
            // For example, setting 0.5 again after 0.5 changes nothing, while a new key always
            // does.
            if (propertyFloat[propertyName].Approximately(value) == false)
                needsToSetMaterialDirty = true;
        }
        else
        {
            needsToSetMaterialDirty = true;
        }

        propertyFloat.AddOrUpdate(propertyName, value);
    }

    public void SetColor(string propertyName, Color value)
    {
        if (targetGraphic == null)
            targetGraphic = transform.GetComponent<Graphic>();

        // Colors are not compared, so every SetColor call forces a rebuild.
        needsToSetMaterialDirty = true;
        propertyColor.AddOrUpdate(propertyName, value);
    }

    public Material GetModifiedMaterial(Material baseMaterial)
    {
        // The copy is created once from the first base material and reused; later calls overwrite
        // its properties from whichever base material is passed in.
        if (modifiedMaterial == null)
            modifiedMaterial = new Material(baseMaterial);

        // Copying first restores the base values, so the overrides are laid on fresh each time
        // rather than accumulating.
        modifiedMaterial.CopyPropertiesFromMaterial(baseMaterial);

        foreach (var pfloat in propertyFloat)
            modifiedMaterial.SetFloat(pfloat.Key, pfloat.Value);

        foreach (var pcolor in propertyColor)
            modifiedMaterial.SetColor(pcolor.Key, pcolor.Value);

        return modifiedMaterial;
    }

}
