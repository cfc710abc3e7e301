using System;
using Melvezo;
using UnityEngine;

namespace EvtaRel.Data
{
    /// <summary>
    /// A 2D offset, position or scale as the view tables store it. It stands for a Vector2 or a
    /// PointF wherever one is taken.
    /// </summary>
    [Serializable]
    public struct SerializableVector2
    {
        public float x;
        public float y;

        public SerializableVector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public Vector2 ToVector2()
        {
            return new Vector2(x, y);
        }

        /// <summary>
        /// The vector with z 0.
        /// </summary>
        public Vector3 ToVector3()
        {
            return new Vector3(x, y, 0f);
        }

        public static implicit operator Vector2(SerializableVector2 vector)
        {
            return vector.ToVector2();
        }

        public static implicit operator SerializableVector2(Vector2 vector)
        {
            return new SerializableVector2(vector.x, vector.y);
        }

        public static implicit operator PointF(SerializableVector2 vector)
        {
            return new PointF { x = vector.x, y = vector.y };
        }

        public static Vector2 operator /(SerializableVector2 vector, float divisor)
        {
            return vector.ToVector2() / divisor;
        }
    }

    /// <summary>
    /// A 3D scale as the view tables store it.
    /// </summary>
    [Serializable]
    public struct SerializableVector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3 ToVector3()
        {
            return new Vector3(x, y, z);
        }
    }
}
