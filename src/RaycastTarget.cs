/*
 * Unity UI Graphic that builds an empty mesh and ignores material-dirty requests, so nothing
 * renders.
 */
using UnityEngine;
using UnityEngine.UI;


public class RaycastTarget : Graphic
{
    public Color GizmoColor = new Color(0,1,0,0);

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }

    public override void SetMaterialDirty()
    {
    }
    
}
