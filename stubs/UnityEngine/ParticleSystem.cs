// Stand-in for Unity's UnityEngine.ParticleSystem: a state holder whose modules keep what is set (module
// structs write through to their system, as in the engine); no particles are simulated or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3,
    }

    public enum ParticleSystemGradientMode
    {
        Color = 0,
        Gradient = 1,
        TwoColors = 2,
        TwoGradients = 3,
        RandomColor = 4,
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1,
    }

    public enum ParticleSystemStopAction
    {
        None = 0,
        Disable = 1,
        Destroy = 2,
        Callback = 3,
    }

    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1,
        Custom = 2,
    }

    public enum SpriteMaskInteraction
    {
        None = 0,
        VisibleInsideMask = 1,
        VisibleOutsideMask = 2,
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        [SerializeField] SpriteMaskInteraction m_MaskInteraction;

        public SpriteMaskInteraction maskInteraction { get { return m_MaskInteraction; } set { m_MaskInteraction = value; } }
    }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] ParticleSystemCurveMode m_Mode;
            [SerializeField] float m_CurveMultiplier;
            [SerializeField] float m_ConstantMin;
            [SerializeField] float m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                m_Mode = ParticleSystemCurveMode.Constant;
                m_CurveMultiplier = 0f;
                m_ConstantMin = 0f;
                m_ConstantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                m_Mode = ParticleSystemCurveMode.TwoConstants;
                m_CurveMultiplier = 0f;
                m_ConstantMin = min;
                m_ConstantMax = max;
            }

            public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float curveMultiplier { get { return m_CurveMultiplier; } set { m_CurveMultiplier = value; } }

            public float Evaluate(float time) { return Evaluate(time, 1f); }

            /// <summary>
            /// Only the two constant modes are told apart here. Curve and TwoCurves, which in Unity
            /// evaluate the curve at time and scale it by curveMultiplier, give constantMax in this
            /// stub, and time is ignored. lerpFactor matters only for TwoConstants, so Evaluate(t),
            /// which passes 1, gives constantMax there too (min 2, max 6 gives 6; with 0.5 it gives
            /// 4).
            /// </summary>
            public float Evaluate(float time, float lerpFactor)
            {
                return m_Mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor) : m_ConstantMax;
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] ParticleSystemGradientMode m_Mode;
            [SerializeField] Color m_ColorMin;
            [SerializeField] Color m_ColorMax;

            public MinMaxGradient(Color color)
            {
                m_Mode = ParticleSystemGradientMode.Color;
                m_ColorMin = Color.black;
                m_ColorMax = color;
            }

            public MinMaxGradient(Color min, Color max)
            {
                m_Mode = ParticleSystemGradientMode.TwoColors;
                m_ColorMin = min;
                m_ColorMax = max;
            }

            public ParticleSystemGradientMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public Color color { get { return m_ColorMax; } set { m_ColorMax = value; } }
            public Color colorMin { get { return m_ColorMin; } set { m_ColorMin = value; } }
            public Color colorMax { get { return m_ColorMax; } set { m_ColorMax = value; } }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        [Serializable]
        public struct Burst
        {
            [SerializeField] float m_Time;
            [SerializeField] MinMaxCurve m_Count;
            [SerializeField] int m_RepeatCount;
            [SerializeField] float m_RepeatInterval;
            [SerializeField] float m_Probability;

            public Burst(float time, short count) : this(time, new MinMaxCurve(count)) {}
            public Burst(float time, short minCount, short maxCount) : this(time, new MinMaxCurve(minCount, maxCount)) {}

            public Burst(float time, MinMaxCurve count)
            {
                m_Time = time;
                m_Count = count;
                m_RepeatCount = 0;
                m_RepeatInterval = 0f;
                m_Probability = 1f;
            }

            public float time { get { return m_Time; } set { m_Time = value; } }
            public MinMaxCurve count { get { return m_Count; } set { m_Count = value; } }
            public short minCount { get { return (short)m_Count.constantMin; } set { m_Count.constantMin = value; } }
            public short maxCount { get { return (short)m_Count.constantMax; } set { m_Count.constantMax = value; } }
            public int cycleCount { get { return m_RepeatCount + 1; } set { m_RepeatCount = value - 1; } }
            public float repeatInterval { get { return m_RepeatInterval; } set { m_RepeatInterval = value; } }
            public float probability { get { return m_Probability; } set { m_Probability = value; } }
        }

        // What the modules keep.
        [Serializable]
        internal sealed class State
        {
            public float duration = 5f;
            public bool loop = true;
            public bool playOnAwake = true;
            public MinMaxCurve startDelay;
            public MinMaxCurve startLifetime = new MinMaxCurve(5f);
            public MinMaxCurve startSpeed = new MinMaxCurve(5f);
            public bool startSize3D;
            public MinMaxCurve startSizeX = new MinMaxCurve(1f);
            public MinMaxCurve startSizeY = new MinMaxCurve(1f);
            public MinMaxCurve startSizeZ = new MinMaxCurve(1f);
            public MinMaxGradient startColor = new MinMaxGradient(Color.white);
            public float simulationSpeed = 1f;
            public bool useUnscaledTime;
            public int maxParticles = 1000;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemStopAction stopAction;
            public bool emissionEnabled = true;
            public MinMaxCurve rateOverTime = new MinMaxCurve(10f);
            public Burst[] bursts = new Burst[0];
            public bool shapeEnabled = true;
            public Vector3 shapeScale = Vector3.one;
            public bool noiseEnabled;
            public bool noiseSeparateAxes;
            public MinMaxCurve noiseStrengthX = new MinMaxCurve(1f);
            public MinMaxCurve noiseStrengthY = new MinMaxCurve(1f);
            public MinMaxCurve noiseStrengthZ = new MinMaxCurve(1f);
            public float noiseFrequency = 0.5f;
            public MinMaxCurve noiseScrollSpeed;
            public bool velocityEnabled;
            public MinMaxCurve velocityX;
            public MinMaxCurve velocityY;
            public MinMaxCurve velocityZ;
            public bool limitEnabled;
            public bool limitSeparateAxes;
            public MinMaxCurve limitX = new MinMaxCurve(1f);
            public MinMaxCurve limitY = new MinMaxCurve(1f);
            public MinMaxCurve limitZ = new MinMaxCurve(1f);
        }

        public struct MainModule
        {
            readonly State s;
            internal MainModule(State state) { s = state; }

            public float duration { get { return s.duration; } set { s.duration = value; } }
            public bool loop { get { return s.loop; } set { s.loop = value; } }
            public bool playOnAwake { get { return s.playOnAwake; } set { s.playOnAwake = value; } }
            public MinMaxCurve startDelay { get { return s.startDelay; } set { s.startDelay = value; } }
            public MinMaxCurve startLifetime { get { return s.startLifetime; } set { s.startLifetime = value; } }
            public MinMaxCurve startSpeed { get { return s.startSpeed; } set { s.startSpeed = value; } }
            public bool startSize3D { get { return s.startSize3D; } set { s.startSize3D = value; } }
            public MinMaxCurve startSize { get { return s.startSizeX; } set { s.startSizeX = value; } }
            public MinMaxCurve startSizeX { get { return s.startSizeX; } set { s.startSizeX = value; } }
            public MinMaxCurve startSizeY { get { return s.startSizeY; } set { s.startSizeY = value; } }
            public MinMaxCurve startSizeZ { get { return s.startSizeZ; } set { s.startSizeZ = value; } }
            public float startSizeXMultiplier { get { return s.startSizeX.constant; } set { s.startSizeX.constant = value; } }
            public float startSizeYMultiplier { get { return s.startSizeY.constant; } set { s.startSizeY.constant = value; } }
            public MinMaxGradient startColor { get { return s.startColor; } set { s.startColor = value; } }
            public float simulationSpeed { get { return s.simulationSpeed; } set { s.simulationSpeed = value; } }
            public bool useUnscaledTime { get { return s.useUnscaledTime; } set { s.useUnscaledTime = value; } }
            public int maxParticles { get { return s.maxParticles; } set { s.maxParticles = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return s.simulationSpace; } set { s.simulationSpace = value; } }
            /// <summary>
            /// The stop action is only stored. Stop never disables, destroys or calls back here,
            /// while Unity acts on it once a stopped system's last particle is gone.
            /// </summary>
            public ParticleSystemStopAction stopAction { get { return s.stopAction; } set { s.stopAction = value; } }
        }

        public struct EmissionModule
        {
            readonly State s;
            internal EmissionModule(State state) { s = state; }

            public bool enabled { get { return s.emissionEnabled; } set { s.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return s.rateOverTime; } set { s.rateOverTime = value; } }
            public int burstCount { get { return s.bursts.Length; } set { Array.Resize(ref s.bursts, Math.Max(0, value)); } }

            public void SetBursts(Burst[] bursts) { SetBursts(bursts, bursts != null ? bursts.Length : 0); }

            public void SetBursts(Burst[] bursts, int size)
            {
                s.bursts = new Burst[Math.Max(0, size)];
                if (bursts != null)
                    Array.Copy(bursts, s.bursts, Math.Min(size, bursts.Length));
            }

            public int GetBursts(Burst[] bursts)
            {
                int n = Math.Min(bursts.Length, s.bursts.Length);
                Array.Copy(s.bursts, bursts, n);
                return n;
            }
        }

        public struct ShapeModule
        {
            readonly State s;
            internal ShapeModule(State state) { s = state; }

            public bool enabled { get { return s.shapeEnabled; } set { s.shapeEnabled = value; } }
            public Vector3 scale { get { return s.shapeScale; } set { s.shapeScale = value; } }
        }

        public struct NoiseModule
        {
            readonly State s;
            internal NoiseModule(State state) { s = state; }

            public bool enabled { get { return s.noiseEnabled; } set { s.noiseEnabled = value; } }
            public bool separateAxes { get { return s.noiseSeparateAxes; } set { s.noiseSeparateAxes = value; } }
            public MinMaxCurve strength { get { return s.noiseStrengthX; } set { s.noiseStrengthX = value; } }
            public MinMaxCurve strengthX { get { return s.noiseStrengthX; } set { s.noiseStrengthX = value; } }
            public MinMaxCurve strengthY { get { return s.noiseStrengthY; } set { s.noiseStrengthY = value; } }
            public MinMaxCurve strengthZ { get { return s.noiseStrengthZ; } set { s.noiseStrengthZ = value; } }
            public float frequency { get { return s.noiseFrequency; } set { s.noiseFrequency = value; } }
            public MinMaxCurve scrollSpeed { get { return s.noiseScrollSpeed; } set { s.noiseScrollSpeed = value; } }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly State s;
            internal VelocityOverLifetimeModule(State state) { s = state; }

            public bool enabled { get { return s.velocityEnabled; } set { s.velocityEnabled = value; } }
            public MinMaxCurve x { get { return s.velocityX; } set { s.velocityX = value; } }
            public MinMaxCurve y { get { return s.velocityY; } set { s.velocityY = value; } }
            public MinMaxCurve z { get { return s.velocityZ; } set { s.velocityZ = value; } }
        }

        public struct LimitVelocityOverLifetimeModule
        {
            readonly State s;
            internal LimitVelocityOverLifetimeModule(State state) { s = state; }

            public bool enabled { get { return s.limitEnabled; } set { s.limitEnabled = value; } }
            public bool separateAxes { get { return s.limitSeparateAxes; } set { s.limitSeparateAxes = value; } }
            public MinMaxCurve limit { get { return s.limitX; } set { s.limitX = value; } }
            public MinMaxCurve limitX { get { return s.limitX; } set { s.limitX = value; } }
            public MinMaxCurve limitY { get { return s.limitY; } set { s.limitY = value; } }
            public MinMaxCurve limitZ { get { return s.limitZ; } set { s.limitZ = value; } }
        }

        [SerializeField] State m_State = new State();
        [NonSerialized] bool m_Playing;
        [NonSerialized] bool m_Paused;
        [NonSerialized] float m_Time;

        public MainModule main { get { return new MainModule(m_State); } }
        public EmissionModule emission { get { return new EmissionModule(m_State); } }
        public ShapeModule shape { get { return new ShapeModule(m_State); } }
        public NoiseModule noise { get { return new NoiseModule(m_State); } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(m_State); } }
        public LimitVelocityOverLifetimeModule limitVelocityOverLifetime { get { return new LimitVelocityOverLifetimeModule(m_State); } }

        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public bool isPaused { get { return m_Paused; } }
        public bool isStopped { get { return !m_Playing && !m_Paused; } }
        /// <summary>
        /// No frame moves this time forward, unlike Unity, where it advances while the system
        /// plays. Only four things change it: Play from a non-paused state (to 0), Stop with
        /// StopEmittingAndClear (to 0), Simulate and this setter.
        /// </summary>
        public float time { get { return m_Time; } set { m_Time = value; } }

        // This system and, when asked, the systems below it.
        List<ParticleSystem> Systems(bool withChildren)
        {
            var list = new List<ParticleSystem>();
            if (withChildren)
                list.AddRange(GetComponentsInChildren<ParticleSystem>(true));
            else
                list.Add(this);
            return list;
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (!ps.m_Paused)
                    ps.m_Time = 0f;
                ps.m_Playing = true;
                ps.m_Paused = false;
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.m_Playing)
                    ps.m_Paused = true;
            }
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Playing = false;
                ps.m_Paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                    ps.m_Time = 0f;
            }
        }

        public void Clear() { Clear(true); }
        /// <summary>
        /// This does nothing and ignores withChildren. Unity removes every live particle, and those
        /// of the children when asked, but this stub keeps no particles to remove.
        /// </summary>
        public void Clear(bool withChildren) {}

        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart) { Simulate(t, withChildren, restart, true); }

        // Simulating moves the time and leaves the system paused, as in the engine.
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            // fixedTimeStep is ignored and no particles are stepped, as Unity would do over t.
            // Only the time is set to t when restarting, or moved on by it otherwise: a time of 2,
            // then Simulate(0.5, true, false), gives 2.5.
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Time = restart ? t : ps.m_Time + t;
                ps.m_Playing = true;
                ps.m_Paused = true;
            }
        }

        public bool IsAlive() { return IsAlive(true); }

        /// <summary>
        /// A system counts as alive while played or paused, and is dead at once after Stop. Unity
        /// keeps IsAlive true until the last emitted particle has died after Stop.
        /// </summary>
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.m_Playing)
                    return true;
            }
            return false;
        }
    }
}
