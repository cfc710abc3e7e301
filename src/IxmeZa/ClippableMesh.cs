/*
 * Clips a UI mesh in three steps. The constructor copies the mesh into source lists, Clip rebuilds
 * the output lists from those sources, and FillTo pushes the output into a VertexHelper. Each
 * surviving convex piece is fanned into triangles whose vertices are interpolated back from the
 * source corners. Because Clip always starts from the source, repeated calls replace the output
 * rather than accumulate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IxmeZa
{
    /// <summary>
    /// A UI mesh cut to convex polygons given in image space (the rect's normalized space: (0,0)
    /// its bottom-left, (1,1) its top-right). Each triangle is clipped to each polygon; the
    /// pieces' colors and UVs are interpolated from the triangle's corners.
    /// </summary>
    public class ClippableMesh
    {
        struct Vertex
        {
            public Vector3 Position;
            public Color Color;
            public Vector2 Uv;
        }

        readonly RectTransform rectTm;
        /// <summary>
        /// These stay unchanged after construction; Clip reads from them on every call.
        /// </summary>
        readonly List<Vertex> sourceVertices = new List<Vertex>();
        readonly List<int> sourceTriangles = new List<int>();
        /// <summary>
        /// The output starts as a copy of the source, so calling FillTo before any Clip emits the
        /// whole mesh.
        /// </summary>
        readonly List<Vertex> vertices = new List<Vertex>();
        readonly List<int> triangles = new List<int>();

        public ClippableMesh(Mesh mesh, RectTransform rectTm)
        {
            this.rectTm = rectTm;
            var positions = mesh.vertices;
            var colors = mesh.colors32;
            var uvs = mesh.uv;
            for (int i = 0; i < positions.Length; ++i)
            {
                // A mesh without colors or UVs gets white and (0,0) for them.
                sourceVertices.Add(new Vertex
                {
                    Position = positions[i],
                    Color = i < colors.Length ? (Color)colors[i] : Color.white,
                    Uv = i < uvs.Length ? uvs[i] : Vector2.zero,
                });
            }
            sourceTriangles.AddRange(mesh.triangles);
            vertices.AddRange(sourceVertices);
            triangles.AddRange(sourceTriangles);
        }

        /// <summary>
        /// A local position as a point of the rect's normalized space.
        /// </summary>
        public static Vector2 ConvertLocalToImageSpace(Vector3 localPosition, RectTransform rectTm)
        {
            var r = rectTm.rect;
            // With rect x at -50 and width 100, local x 0 maps to 0.5. A zero-size axis maps to 0
            // instead of dividing by zero.
            return new Vector2(
                r.width == 0f ? 0f : (localPosition.x - r.x) / r.width,
                r.height == 0f ? 0f : (localPosition.y - r.y) / r.height);
        }

        /// <summary>
        /// Keeps the parts of the mesh inside the polygons (each convex, either winding).
        /// </summary>
        public void Clip(List<List<Vector2>> convexPolygons)
        {
            vertices.Clear();
            triangles.Clear();
            // Reads triangles in triples; any trailing one or two indices are ignored.
            for (int t = 0; t + 2 < sourceTriangles.Count; t += 3)
            {
                var a = sourceVertices[sourceTriangles[t]];
                var b = sourceVertices[sourceTriangles[t + 1]];
                var c = sourceVertices[sourceTriangles[t + 2]];
                // Pieces from different polygons are added separately, so polygons that overlap
                // produce overlapping triangles.
                foreach (var polygon in convexPolygons)
                {
                    if (polygon.Count < 3)
                        continue;
                    var piece = new List<Vector2> { ToImage(a), ToImage(b), ToImage(c) };
                    // A clockwise polygon has negative area. Setting winding to -1 flips the edge
                    // tests so its interior still reads as non-negative.
                    float winding = SignedArea(polygon) < 0f ? -1f : 1f;
                    // Stops early once the piece is empty, since later edges cannot bring it back.
                    for (int e = 0; e < polygon.Count && piece.Count > 0; ++e)
                        piece = ClipByEdge(piece, polygon[e], polygon[(e + 1) % polygon.Count], winding);
                    // Fewer than three points means the triangle missed the polygon or only
                    // touched it.
                    if (piece.Count < 3)
                        continue;
                    int first = vertices.Count;
                    foreach (var point in piece)
                        vertices.Add(Interpolate(a, b, c, point));
                    // Fans out from the first point, which works because the piece is convex: five
                    // points give (0,1,2), (0,2,3) and (0,3,4).
                    for (int i = 1; i + 1 < piece.Count; ++i)
                    {
                        triangles.Add(first);
                        triangles.Add(first + i);
                        triangles.Add(first + i + 1);
                    }
                }
            }
        }

        public void FillTo(VertexHelper vh)
        {
            foreach (var vertex in vertices)
                vh.AddVert(vertex.Position, vertex.Color, vertex.Uv);
            for (int i = 0; i + 2 < triangles.Count; i += 3)
                vh.AddTriangle(triangles[i], triangles[i + 1], triangles[i + 2]);
        }

        Vector2 ToImage(Vertex vertex)
        {
            return ConvertLocalToImageSpace(vertex.Position, rectTm);
        }

        Vector3 ToLocal(Vector2 point)
        {
            var r = rectTm.rect;
            // LerpUnclamped undoes ConvertLocalToImageSpace even for points outside 0..1.
            return new Vector3(Mathf.LerpUnclamped(r.x, r.xMax, point.x), Mathf.LerpUnclamped(r.y, r.yMax, point.y), 0f);
        }

        /// <summary>
        /// The corners' values at a point, by its barycentric weights in the triangle.
        /// </summary>
        Vertex Interpolate(Vertex a, Vertex b, Vertex c, Vector2 point)
        {
            Vector2 pa = ToImage(a), pb = ToImage(b), pc = ToImage(c);
            float area = Cross(pb - pa, pc - pa);
            float wb = 0f, wc = 0f;
            // For a degenerate triangle the weights stay at 0, so every value comes from corner a.
            if (!Mathf.Approximately(area, 0f))
            {
                wb = Cross(point - pa, pc - pa) / area;
                wc = Cross(pb - pa, point - pa) / area;
            }
            float wa = 1f - wb - wc;
            // x and y come straight from the clipped point; only z is blended from the corners.
            var position = ToLocal(point);
            position.z = a.Position.z * wa + b.Position.z * wb + c.Position.z * wc;
            return new Vertex
            {
                Position = position,
                Color = a.Color * wa + b.Color * wb + c.Color * wc,
                Uv = a.Uv * wa + b.Uv * wb + c.Uv * wc,
            };
        }

        /// <summary>
        /// Sutherland-Hodgman: the part of the polygon on the inner side of the edge from p to q.
        /// </summary>
        static List<Vector2> ClipByEdge(List<Vector2> subject, Vector2 p, Vector2 q, float winding)
        {
            var result = new List<Vector2>();
            for (int i = 0; i < subject.Count; ++i)
            {
                var current = subject[i];
                var next = subject[(i + 1) % subject.Count];
                float dc = Cross(q - p, current - p) * winding;
                float dn = Cross(q - p, next - p) * winding;
                // Points exactly on the edge count as inside.
                if (dc >= 0f)
                    result.Add(current);
                if ((dc >= 0f) != (dn >= 0f))
                    result.Add(current + (next - current) * (dc / (dc - dn)));
            }
            return result;
        }

        static float SignedArea(List<Vector2> polygon)
        {
            float sum = 0f;
            for (int i = 0; i < polygon.Count; ++i)
                sum += Cross(polygon[i], polygon[(i + 1) % polygon.Count]);
            return sum * 0.5f;
        }

        static float Cross(Vector2 lhs, Vector2 rhs)
        {
            return lhs.x * rhs.y - lhs.y * rhs.x;
        }
    }
}
