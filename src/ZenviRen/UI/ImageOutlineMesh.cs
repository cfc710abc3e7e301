/*
 * Replaces a Simple image's default quad with the sprite's own tight mesh, scaled and shifted to
 * fill the RectTransform. Refresh marks the vertices dirty, and both enabling and disabling the
 * component call it, so the mesh is rebuilt either way.
 */
namespace ZenviRen.UI
{
	using Melvezo;
	using IxmeZa;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;


	/// <summary>
	/// <see cref="Image"/> 컴포넌트의 아웃라인을 편집합니다.
	/// </summary>
	[DisallowMultipleComponent]
	public class ImageOutlineMesh : BaseMeshEffect
	{
		/// <summary>
		/// 설정된 아웃라인을 메시에 적용합니다.
		/// </summary>
		public virtual void Refresh()
		{
			graphic.SetVerticesDirty();
		}

        public override void ModifyMesh(VertexHelper vh)
		{
			if (enabled == false)
			{
				return;
			}

			var image = graphic as Image;
			if (image == null) // 이미지 컴포넌트를 찾을 수 없음
			{
				return;
			}

            if (image.sprite == null)
            {
                // 이미지에 스프라이트가 설정되어 있지 않슴
                return;
            }

			// Other image types keep the mesh they were given.
			if (image.type == Image.Type.Simple) // 심플일 때
			{
				vh.Clear();

				var vertices = image.sprite.vertices;
				var uvs = image.sprite.uv;
				var triangles = image.sprite.triangles;

				var rectTm = GetComponent<RectTransform>();
				// Shifts by the distance from the pivot to the rect center: pivot (0,0) with size
				// (200,100) gives an offset of (100,50).
				var offset = Vector2.Scale((Vector2.one * 0.5f) - rectTm.pivot, rectTm.sizeDelta);
				// Scales sprite units so that the sprite's bounds match the rect size on each
				// axis.
				var scale = new Vector2(rectTm.sizeDelta.x / image.sprite.bounds.size.x, rectTm.sizeDelta.y / image.sprite.bounds.size.y);

				var color = image.color;
				for (int i = 0; i < vertices.Length; ++i)
				{
					vh.AddVert(Vector2.Scale(vertices[i], scale) + offset, color, uvs[i]);
				}

				for (int i = 0; i < triangles.Length; i += 3)
				{
					vh.AddTriangle(triangles[i + 0], triangles[i + 1], triangles[i + 2]);
				}
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
            Refresh();
        }

		protected override void OnDisable()
		{
			base.OnDisable();
            Refresh();
        }
	}
}
