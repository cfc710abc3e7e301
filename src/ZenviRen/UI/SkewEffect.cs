/*
 * Shears the UI mesh: each vertex's x moves by its y times Horizontal, and its y moves by its x
 * times Vertical. Positions are local, so the shear pivots around the local origin.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace ZenviRen.UI
{
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    [AddComponentMenu("UI/Skew Effect")]
    [RequireComponent(typeof(RectTransform))]
    public class SkewEffect : BaseMeshEffect
    {
        public float Horizontal = 0.325f;
        public float Vertical;
        
        /// <summary>
        /// Reused on every call so the vertex stream does not allocate a new list.
        /// </summary>
        List<UIVertex> verts = new List<UIVertex>();
    
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
        
            vh.GetUIVertexStream(verts);
            for (int i = 0; i < verts.Count; i++)
            {
                UIVertex v = verts[i];
                // Both axes read the unmodified vertex from verts[i]. For example, (10, 20) with
                // Horizontal 0.325 and Vertical 0 becomes (16.5, 20).
                v.position.x += verts[i].position.y * Horizontal;
                v.position.y += verts[i].position.x * Vertical;
                verts[i] = v;
            }
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }
}
