/*
 * Splits a simple polygon, given as a list of 2D points, into convex pieces. The public entry
 * wraps the points in Poly and hands them to Partition.ConvexPartition. That method returns the
 * polygon unchanged when no corner turns right. Otherwise it ear-clips the polygon into triangles
 * with Triangulate, then merges neighbouring triangles across shared edges while both ends of each
 * edge stay convex. Triangulate keeps its working ring in PartitionVertex nodes and re-evaluates
 * only the two neighbours of each clipped ear. Corner tests are left turns, so the order of the
 * points decides which corners count as convex.
 */
using Melvezo;
using System.Collections.Generic;
using UnityEngine;

namespace IxmeZa
{
	public class PolyPartition
	{
		//Utility class: Partition container.

		public static bool ConvexPartition(List<Vector2> points, List<List<Vector2>> parts)
		{
			// Results are appended to parts without clearing it; on a false result nothing is
			// appended. When the input is already convex, the caller's own list instance is
			// appended, since Poly keeps the reference it is given.
			var tmpParts = new List<Poly>();

			var poly = new Poly(points);
			var result = Partition.ConvexPartition(poly, tmpParts);

			foreach (var it in tmpParts)
				parts.Add(it.Points);

			return result;
		}

		//------------------------------------------------------------------------------
		// Partition enums.
		//------------------------------------------------------------------------------
		private enum Clockwise
		{
			/// <summary>
			/// Counter marks a positive shoelace sum, Original a negative one, and None a zero-area
			/// ring.
			/// </summary>
			None = 0,
			Counter = 1,
			Original = -1
		}

		//------------------------------------------------------------------------------
		// Convex Partition Class
		//------------------------------------------------------------------------------

		private class Poly
		{
			//------------------------------------------------------------------------------
			// Poly Class.
			//------------------------------------------------------------------------------
			private List<Vector2> points = new List<Vector2>();

			public Poly() { }
			/// <summary>
			/// Keeps the given list by reference, so Clear, Init and Triangle on this Poly edit the
			/// caller's list.
			/// </summary>
			public Poly(List<Vector2> points)
			{
				this.points = points;
			}

			public bool Hole { get; set; }

			/// <summary>
			/// Sums the cross terms of each edge i to i+1, wrapping the last point to the first,
			/// which gives twice the signed area. Example: (0,0),(1,0),(0,1) sums 0 + 1 + 0 = 1, so
			/// the result is Counter.
			/// </summary>
			public Clockwise Orientation
			{
				get
				{
					//ccw check
					var twiceArea = 0.0f;
					var j = 0;

					for (var i = 0; i < points.Count; i++)
					{
						j = i + 1;

						if (j == points.Count)
							j = 0;

						twiceArea += (points[i].x * points[j].y - points[i].y * points[j].x);
					}

					//R-Hand Rule: CCW
					if (twiceArea > 0.0f)
						return Clockwise.Counter;

					//CW
					if (twiceArea < 0.0f)
						return Clockwise.Original;

					return Clockwise.None;
				}

				set
				{
					// Reverses the point order when the ring has nonzero area and its orientation
					// differs from value; a zero-area ring is left as is.
					if (Orientation != Clockwise.None &&
						 Orientation != value)
						Invert();
				}
			}

			public List<Vector2> Points
			{
				get { return points; }
			}

			public void Clear()
			{
				points.Clear();
				this.Hole = false;
			}

			/// <summary>
			/// Starts from an empty list with Hole false, then fills count entries so callers can
			/// assign by index, as Triangle and the merge step do.
			/// </summary>
			public void Init(int count)
			{
				Clear();

				points.Fill(count);
			}

			public void Triangle(Vector2 a, Vector2 b, Vector2 c)
			{
				Init(3);
				points[0] = a;
				points[1] = b;
				points[2] = c;
			}

			/// <summary>
			/// Builds a new reversed list and swaps it in, so afterwards Points no longer refers to
			/// a list passed to the constructor.
			/// </summary>
			public void Invert()
			{
				var invert = new List<Vector2>();
				for (var i = 0; i < points.Count; i++)
				                invert.Add(points[points.Count - i - 1]);
				points = invert;
			}
		};

		//------------------------------------------------------------------------------
		// Convex Partition Class Partition.
		//------------------------------------------------------------------------------
		private static class Partition
		{
			// Point inclusion in triangle test. Point p is inside of triangle (p1, p2, p3)?
			// This test is to check if ears (consisted by 3 vertices in polygon) is valid
			// or invalid. If exists other points inside ears, that ears is invalid.
			private static bool IsConvex(Vector2 p1, Vector2 p2, Vector2 p3)
			{
				// Check if triangle has convex shape.
				var tval = (p3.y - p1.y)*(p2.x - p1.x) - (p3.x - p1.x)*(p2.y - p1.y);
				// tval is the cross product of (p2 - p1) and (p3 - p1); positive means a
				// counter-clockwise turn. Example: (0,0),(1,0),(1,1) gives 1, so true; collinear
				// points give 0, so false.
				return tval > 0;
			}

			/// <summary>
			/// Rejects p when it lies strictly right of any edge p1 to p2, p2 to p3 or p3 to p1,
			/// which assumes a counter-clockwise triangle; points on an edge count as inside.
			/// Example: (0.2,0.2) in (0,0),(1,0),(0,1) gives -0.2, -0.6 and -0.2, so it is inside.
			/// </summary>
			private static bool IsInside(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p)
			{
				if (IsConvex(p1, p, p2))
					return false;
				if (IsConvex(p2, p, p3))
					return false;
				if (IsConvex(p3, p, p1))
					return false;

				return true;
			}

			/// <summary>
			/// angle is the cosine between the two edge directions, so it grows as the corner gets
			/// sharper: a right angle gives 0, and a 45 degree corner about 0.71.
			/// </summary>
			private static void UpdateVertex(PartitionVertex v, List<PartitionVertex> vertices)
			{
				var v0 = v.previous;
				var v2 = v.next;
				v.isConvex = IsConvex(v0.p, v.p, v2.p) ? true : false;

				Vector2 d1 = (v0.p - v.p).normalized;
				Vector2 d2 = (v2.p - v.p).normalized;
				v.angle = Vector2.Dot(d1, d2);

				if (v.isConvex)
				{
					v.isEar = true;
					// A convex corner is an ear only if no listed vertex, active or not, lies
					// inside or on the triangle formed by previous, v and next. Vertices at the
					// same position as one of the three corners are skipped, so shared or repeated
					// points don't block it.
					for (var i = 0; i < vertices.Count; i++)
					{
						if (vertices[i].p.Approximately(v.p))
							continue;

						if (vertices[i].p.Approximately(v0.p) ||
							 vertices[i].p.Approximately(v2.p))
							continue;

						if (IsInside(v0.p, v.p, v2.p, vertices[i].p))
						{
							v.isEar = false;
							break;
						}

						continue;
					}
				}
				else
				{
					v.isEar = false;
				}
			}

			// Subdivide polygons into partition of triangles. This code requires
			// a vallid simple polygon.
			public static bool Triangulate(Poly poly, List<int> triangles)
			{
				// Writes vertex indices into triangles in groups of three, count - 2 groups on
				// success; five points give nine indices. Returns false with fewer than three
				// points, or when no ear remains, in which case earlier groups stay in triangles.
				var count = poly.Points.Count;

				//No polygon to work with!
				if (count < 3)
					return false; // No polygon to work with!

				//Only a triangle!
				if (count == 3)
				{
					triangles.Add(0);
					triangles.Add(1);
					triangles.Add(2);
					return true; // Only a triangle
				}

				// Builds a circular doubly linked ring over the points, and index keeps each
				// node's position in poly.Points.
				var vertices = new List<PartitionVertex>();
				for (int i = 0; i < count; i++)
					vertices.Add(new PartitionVertex());

				PartitionVertex ear = null;

				for (var i = 0; i < count; i++)
				{
					vertices[i].isActive = true;
					vertices[i].p = poly.Points[i];
					vertices[i].index = i;

					if (i == count - 1)
						vertices[i].next = vertices[0];
					else
						vertices[i].next = vertices[i + 1];

					if (i == 0)
						vertices[i].previous = vertices[count - 1];
					else
						vertices[i].previous = vertices[i - 1];
				}

				// Ear tests read both neighbours, so this runs only after the whole ring is
				// linked.
				for (var i = 0; i < count; i++)
					UpdateVertex(vertices[i], vertices);

				// Each pass clips one ear, so count - 3 passes leave exactly three active
				// vertices. Among the ears, the one with the largest angle value, the sharpest
				// corner, is taken.
				for (var i = 0; i < (count - 3); i++)
				{
					bool earFound = false;
					for (var j = 0; j < count; j++)
					{
						if (!vertices[j].isActive)
							continue;
						if (!vertices[j].isEar)
							continue;

						if (!earFound)
						{
							earFound = true;
							ear = vertices[j];
						}
						else if (vertices[j].angle > ear.angle)
						{
							ear = vertices[j];
						}
					}

					if (!earFound)
						return false;

					var tris = new Poly();
					tris.Triangle(ear.previous.p, ear.p, ear.next.p);

					triangles.Add(ear.previous.index);
					triangles.Add(ear.index);
					triangles.Add(ear.next.index);

					// Unlinking the ear changes only the shape at its two neighbours, so only they
					// are re-evaluated below.
					ear.isActive = false;
					ear.previous.next = ear.next;
					ear.next.previous = ear.previous;

					// On the last pass the neighbours' state is no longer needed, because the
					// remaining triangle is emitted after the loop.
					if (i == count - 4) // Done.
						break;

					UpdateVertex(ear.previous, vertices);
					UpdateVertex(ear.next, vertices);
				}

				// The first active vertex with its ring neighbours forms the final triangle.
				for (var i = 0; i < count; i++)
				{
					if (vertices[i].isActive)
					{
						triangles.Add(vertices[i].previous.index);
						triangles.Add(vertices[i].index);
						triangles.Add(vertices[i].next.index);
						break;
					}
				}

				return true;
			}

			/// <summary>
			/// Node of the ear-clipping ring; isActive becomes false once the vertex is clipped.
			/// </summary>
			private class PartitionVertex
			{
				public bool isActive = false;
				public bool isConvex = false;
				public bool isEar = false;
				public int index;
				public Vector2 p;
				public float angle;
				public PartitionVertex previous = null;
				public PartitionVertex next = null;
			}

			/// <summary>
			/// Same cross product as IsConvex, but true for a strict clockwise turn; collinear
			/// points count as neither.
			/// </summary>
			private static bool IsReflect(Vector2 p1, Vector2 p2, Vector2 p3)
			{
				//Tests if a point is Left|On|Right of an infinite line
				var tval = (p3.y - p1.y)*(p2.x - p1.x) - (p3.x - p1.x)*(p2.y - p1.y);
				return tval < 0;
			}

			public static bool ConvexPartition(Poly poly, List<Poly> parts)
			{
				var partitions = new List<Poly>();
				var reflectionCount = 0;

				int index1, index0, index2;

				// Stops at the first right turn; reflectionCount only records whether one exists.
				for (int i = 0; i < poly.Points.Count; i++)
				{
					if (i == 0)
						index0 = poly.Points.Count - 1;
					else
						index0 = i - 1;

					if (i == poly.Points.Count - 1)
						index2 = 0;
					else
						index2 = i + 1;

					if (IsReflect(poly.Points[index0], poly.Points[i], poly.Points[index2]))
					{
						reflectionCount = 1;
						break;
					}
				}

				if (reflectionCount == 0)
				{
					//Convex already
					parts.Add(poly);
					return true;
				}

				//Triangulate
				var triangles = new List<int>();
				// If triangulation fails, nothing is added to parts.
				if (Triangulate(poly, triangles) == false)
				{
					return false;
				}

				//Turn Triangulation List into polygon partitions
				for (var i = 0; i < triangles.Count; i+=3)
				{
					// Each index triple becomes a three-point Poly in the triangulation's vertex
					// order.
					var tris = new Poly();
					index0 = triangles[i];
					index1 = triangles[i + 1];
					index2 = triangles[i + 2];

					tris.Triangle(poly.Points[index0], poly.Points[index1], poly.Points[index2]);
					partitions.Add(tris);
				}

				//Pre-Color Vertices!!
				//For each triangle!
				for (var p1 = 0; p1 < partitions.Count; p1++)
				{
					var poly1 = partitions[p1];

					//For each vertex!
					for (var p1Pt = 0; p1Pt < poly1.Points.Count; p1Pt++)
					{
						// For the edge pt1 to nextPt2, later partitions are searched for the same
						// edge walked the other way, which is how two adjacent pieces with the
						// same winding share an edge. Because p2 starts at p1, only partitions
						// after p1 are searched.
						var pt1 = poly1.Points[p1Pt];
						var nextPt1 = (p1Pt + 1) % poly1.Points.Count;
						var nextPt2 = poly1.Points[nextPt1];

						//Find another polyPartition that uses this "edge" in reverse pt2 -> pt1
						var edgeFound = false;
						var otherPt = 0;
						var nextOtherPt = 0;
						Poly poly2 = null;
						var p2 = p1;

						for (; p2 < partitions.Count; p2++)
						{
							if (p1 == p2)
								continue;

							poly2 = partitions[p2];
							for (otherPt = 0; otherPt < poly2.Points.Count; otherPt++)
							{
								//Find poly2 with this same edge!
								if (nextPt2.Approximately(poly2.Points[otherPt]))
								{
									nextOtherPt = (otherPt + 1) % poly2.Points.Count;

									//Found an adjoining poly!
									if (pt1.Approximately(poly2.Points[nextOtherPt]))
									{
										edgeFound = true;
										break;
									}
								}
							}

							if (edgeFound)
								break;
						}

						//Adjoining poly found!
						if (edgeFound == false)
							continue;

						//Can these two be combined???
						var pt0 = poly1.Points[p1Pt];
						int index;

						// First check, at the shared vertex pt0: its predecessor in poly1, pt0,
						// and the vertex after pt0 in poly2 must turn left, or the merged corner
						// there would be reflex.
						if (p1Pt == 0)
							index = poly1.Points.Count - 1;
						else
							index = p1Pt - 1;

						nextPt2 = poly1.Points[index];

						if (nextOtherPt == poly2.Points.Count - 1)
							index = 0;
						else
							index = nextOtherPt + 1;

						pt1 = poly2.Points[index];

						//Can't combine because of Reflection!
						if (IsConvex(nextPt2, pt0, pt1) == false)
						{
							continue;
						}

						// Second check, at the other shared vertex: its predecessor in poly2, the
						// vertex, and its successor in poly1 must also turn left.
						pt0 = poly1.Points[nextPt1];

						if (nextPt1 == poly1.Points.Count - 1)
							index = 0;
						else
							index = nextPt1 + 1;

						pt1 = poly1.Points[index];

						if (otherPt == 0)
							index = poly2.Points.Count - 1;
						else
							index = otherPt - 1;

						nextPt2 = poly2.Points[index];

						//Can't combine because of Reflection!
						if (IsConvex(nextPt2, pt0, pt1) == false)
						{
							continue;
						}

						//Brilliance!! ON TO FINAL STEP!!!
						PolyPartition.Poly npoly = new PolyPartition.Poly();
						//Final Addition!
						npoly.Init(poly1.Points.Count + poly2.Points.Count - 2);
						// The merged ring walks poly1 from the far shared vertex round to just
						// before pt0, then poly2 from pt0 round to just before the far vertex, so
						// each shared point appears once. Two triangles give 2 + 2 = 4 points,
						// matching 3 + 3 - 2.
						var npolyindex = 0;

						//First polygon start after "p1Pt"
						for (var i = nextPt1; i != p1Pt; i = (i + 1) % poly1.Points.Count)
						{
							npoly.Points[npolyindex] = poly1.Points[i];
							npolyindex++;
						}

						for (var i = nextOtherPt; i != otherPt; i = (i + 1) % poly2.Points.Count)
						{
							npoly.Points[npolyindex] = poly2.Points[i];
							npolyindex++;
						}

						// p2 is always greater than p1, so removing it leaves index p1 valid.
						// Setting p1Pt to -1 makes the loop increment restart the edge scan at 0
						// on the merged polygon.
						partitions.RemoveAt(p2);
						partitions[p1] = npoly;

						//Exchange reference!
						poly1 = npoly;
						//Start from first again!
						p1Pt = -1;
					}

				} //End of ORIGINAL POLY AS A WHOLE!

				parts.AddRange(partitions);

				return true;
			}
		};
	}
}
