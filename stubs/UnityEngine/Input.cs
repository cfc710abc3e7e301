// Stand-in for Unity's UnityEngine.Input: a device with no pointer, keys, touches or motion sensors
// in use; every read gives the resting value.
using System;

namespace UnityEngine
{
    public enum DeviceOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        FaceUp = 5,
        FaceDown = 6,
    }

    /// <summary>
    /// Only three key codes are defined; Unity's KeyCode has a member for every key, mouse button
    /// and joystick button, with these same values for the three shown.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public struct AccelerationEvent
    {
        internal Vector3 m_Acceleration;
        internal float m_DeltaTime;

        public Vector3 acceleration { get { return m_Acceleration; } }
        public float deltaTime { get { return m_DeltaTime; } }
    }

    public class Gyroscope
    {
        bool m_Enabled;
        float m_UpdateInterval = 0.0167f;

        internal Gyroscope() {}

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public float updateInterval { get { return m_UpdateInterval; } set { m_UpdateInterval = value; } }
        public Vector3 rotationRate { get { return Vector3.zero; } }
    }

    public class Input
    {
        static readonly Gyroscope s_Gyro = new Gyroscope();

        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        // A device lying still, face up.
        public static Vector3 acceleration { get { return new Vector3(0f, 0f, -1f); } }
        public static int accelerationEventCount { get { return 0; } }
        public static Gyroscope gyro { get { return s_Gyro; } }
        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }

        public static AccelerationEvent GetAccelerationEvent(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }

        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
    }
}
