/*
 * An integer pair with value equality. Equals(object), both operators and GetHashCode all rest on
 * the typed Equals or on the same two fields, so equal points hash alike and can serve as
 * dictionary keys.
 */
using System;

namespace Melvezo
{
    /// <summary>
    /// A pair of ints, such as a size in pixels. Equal when both parts are.
    /// </summary>
    [Serializable]
    public struct PointI : IEquatable<PointI>
    {
        public static readonly PointI One = new PointI(1, 1);

        public int x;
        public int y;

        public PointI(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public int X { get { return x; } }
        public int Y { get { return y; } }

        public bool Equals(PointI other)
        {
            return x == other.x && y == other.y;
        }

        public override bool Equals(object obj)
        {
            // Null and boxed values of any other type give false.
            return obj is PointI && Equals((PointI)obj);
        }

        public override int GetHashCode()
        {
            // Scaling x before the xor keeps swapped pairs apart: (1,2) gives 397^2 = 399, and
            // (2,1) gives 794^1 = 795.
            return x * 397 ^ y;
        }

        public static bool operator ==(PointI lhs, PointI rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(PointI lhs, PointI rhs)
        {
            return !lhs.Equals(rhs);
        }
    }
}
