/*
 * Lets a Simple image be trimmed to an editable polygon whose points are stored as fractions of
 * the image rect, so the shape scales with the rect. Calls that add, remove or reset points go
 * through Refresh to mark the mesh dirty. SetLocalPoint rejects a move that makes edges cross, but
 * it leaves redrawing to the caller. On rebuild, the base class first produces the sprite-shaped
 * mesh, and that mesh is then clipped by the polygon split into convex pieces.
 */
namespace ZenviRen.UI
{
	using Melvezo;
	using IxmeZa;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;


	/// <summary>
	/// 이미지의 외형을 편집합니다.
	/// </summary>
	public class ImageEditableShapeMesh : ImageOutlineMesh
	{
		private RectTransform rectTm;


        /// <summary>
        /// Points are in normalized rect space, where (0,0) is the rect's min corner and (1,1) its
        /// max; the default is the full rectangle.
        /// </summary>
        [SerializeField, HideInInspector]
		private List<Vector2> points = new List<Vector2>()
		{
			new Vector2(0, 0),
			new Vector2(1, 0),
			new Vector2(1, 1),
			new Vector2(0, 1),
		};

		/// <summary>
		/// 캐싱된 RectTransform 컴포넌트입니다.
		/// </summary>
		public RectTransform RectTm
		{
			get
			{
				if (rectTm == null)
				{
					rectTm = GetComponent<RectTransform>();
				}
				return rectTm;
			}
		}

		/// <summary>
		/// 변의 개수입니다.
		/// </summary>
		public int PointsCount => points.Count;
    
        /// <summary>
        /// Fails at the first corner where Vector2Ex.Cross of the edge to the next point and the
        /// edge to the previous point is negative, so every corner must turn the same way; a zero
        /// value from collinear points passes.
        /// </summary>
        bool IsConvex(List<Vector2> testPoints)
        {
            for (var i = 0; i < testPoints.Count; ++i)
            {
                var edge1 = testPoints[(i + 1) % testPoints.Count] - testPoints[i];
                var edge2 = testPoints[(i - 1 + testPoints.Count) % testPoints.Count] - testPoints[i];
                if (Vector2Ex.Cross(edge1, edge2) < 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Treats the points as a closed loop and tests every edge against every other edge, so
        /// each pair is tested twice. Pairs whose bounding boxes don't overlap are skipped first.
        /// Edges that share an endpoint give a zero product and pass, but edges lying on one line
        /// with overlapping boxes count as intersecting.
        /// </summary>
        bool IsSelfIntersection(List<Vector2> testPoints)
        {
            for (var i = 0; i < testPoints.Count; ++i)
            {
                var p0 = testPoints[i];
                var v0 = testPoints[(i+1) % testPoints.Count];
                for (var k = 0; k < testPoints.Count; ++k)
                {
                    if (i == k)
                    {
                        continue;
                    }
                    
                    var p1 = testPoints[k];
                    var v1 = testPoints[(k + 1) % testPoints.Count];

                    if (Mathf.Max(p0.x, v0.x) < Mathf.Min(p1.x,v1.x))
                    {
                        continue;
                    }
                    if(Mathf.Min(p0.x, v0.x) > Mathf.Max(p1.x,v1.x))
                    {
                        continue;
                    }
                    if(Mathf.Max(p0.y, v0.y) < Mathf.Min(p1.y,v1.y))
                    {
                        continue;
                    }
                    if(Mathf.Min(p0.y, v0.y) > Mathf.Max(p1.y,v1.y))
                    {
                        continue;
                    }
                    
                    // Each value is a signed area that tells which side of one edge an endpoint of
                    // the other edge lies on; both products being negative means each edge
                    // separates the other's endpoints.
                    float fTriArea1 = (v0.x - p0.x) * (p1.y - p0.y) - (p1.x - p0.x) * (v0.y - p0.y);
                    float fTriArea2 = (v0.x - p0.x) * (v1.y - p0.y) - (v1.x - p0.x) * (v0.y - p0.y);
                    float fTriArea3 = (v1.x - p1.x) * (p0.y - p1.y) - (p0.x - p1.x) * (v1.y - p1.y);
                    float fTriArea4 = (v1.x - p1.x) * (v0.y - p1.y) - (v0.x - p1.x) * (v1.y - p1.y);

                    if (fTriArea1.Approximately(0f) && fTriArea2.Approximately(0) && fTriArea3.Approximately(0) && fTriArea4.Approximately(0))
                    {
                        return true;
                    }
                    
                    if (fTriArea1 * fTriArea2 < 0 && fTriArea3 * fTriArea4 < 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

		/// <summary>
		/// 지정된 변의 로컬 위치를 반환합니다.
		/// </summary>
		public Vector3 GetLocalPoint(int idx)
		{
			var r = RectTm.rect;
			// LerpUnclamped lets values outside 0 to 1 land beyond the rect; for a rect from -50
			// to 50, x = 0.25 gives -25.
			var x = Mathf.LerpUnclamped(r.x, r.xMax, points[idx].x);
			var y = Mathf.LerpUnclamped(r.y, r.yMax, points[idx].y);
			return new Vector3(x, y, 0);
		}

		/// <summary>
		/// 지정된 변의 위치를 설정합니다.
		/// </summary>
        /// <returns>인설트 에러로 인해 설정하지 못했다면 <see langword="false"/> 반환</returns>
		public bool SetLocalPoint(int idx, Vector3 pos)
		{
            var p = ClippableMesh.ConvertLocalToImageSpace(pos, RectTm);
            var prevP = points[idx];
            if (p.Approximately(points[idx]))
            {
                // 값이 같기 때문에 무시함
                return false;
            }
            else
            {
				// 값 설정 전 확인을 수행한다
				points[idx] = p;
				// 인설트 에러일경우 원래의 값으로 설정한다.
				if (IsSelfIntersection(points))
				{
					// Restoring the old value keeps the stored polygon free of crossing edges, as
					// IsSelfIntersection judges them.
					points[idx] = prevP;
					return false;
				}
			}

			// Refresh is not called here, so a caller that gets true must call it for the mesh to
			// show the moved point.
			return true;
		}

		/// <summary>
		/// 점을 하나 추가합니다.
		/// </summary>
		public void AddPoint()
		{
			// The new point is the midpoint of the closing edge between the last and first points,
			// so the outline looks unchanged until the point is moved; for the default square it
			// is (0, 0.5).
			points.Add(Vector2.Lerp(points.Last(), points.First(), 0.5f));
			Refresh();
		}

		/// <summary>
		/// 점을 하나 제거합니다.
		/// </summary>
		public void RemovePoint()
		{
			// Three is the smallest count that still forms a polygon.
			if (points.Count <= 3)
			{
				// 3점미만은 허용하지 않음
				return;
			}
			points.RemoveLast();
			Refresh();
		}

		/// <summary>
		/// 점을 사각형의 꼭지점들로 초기화합니다.
		/// </summary>
		public void ResetPoints()
		{
			points = new List<Vector2>()
			{
				new Vector2(0, 0),
				new Vector2(1, 0),
				new Vector2(1, 1),
				new Vector2(0, 1),
			};
			Refresh();
		}

		public override void Refresh()
        {
            base.Refresh();
            // Clearing the cache makes the next RectTm read fetch the component again.
            rectTm = null; // 갱신 요청된 경우 RectTransform을 새로 가져옵니다.
        }

        public override void ModifyMesh(VertexHelper vh)
		{
			if (enabled == false)
			{
				return;
			}

			var image = graphic as Image;
			if (image == null)
			{
				return;
			}

			// The base builds the sprite-shaped mesh first, and the polygon then clips that
			// result.
			base.ModifyMesh(vh);

            // A temporary Mesh carries the vertex data into ClippableMesh and is destroyed at the
            // end of this method.
            var mesh = new Mesh();
            vh.FillMesh(mesh);
            var clippableMesh = new ClippableMesh(mesh, RectTm);

            List<List<Vector2>> subPolygons = new List<List<Vector2>>();

            // When the split into convex pieces fails, the whole polygon is passed as a single
            // piece.
            if (PolyPartition.ConvexPartition(points, subPolygons))
            {
                clippableMesh.Clip(subPolygons);
            }
            else
            {
                clippableMesh.Clip(new List<List<Vector2>>(){ points });
            }

            vh.Clear();
            clippableMesh.FillTo(vh);
            // Destroy can't be used outside play mode, so the editor path uses DestroyImmediate.
            if (Application.isPlaying) Destroy(mesh); else DestroyImmediate(mesh);
		}
	}
}
