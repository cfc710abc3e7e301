// Stand-in for Unity's UnityEngine.Playables: graphs of playables whose times advance while the graph
// plays; script playables get PrepareFrame/ProcessFrame. No pose or sound is produced.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused = 0,
        Playing = 1,
        Delayed = 2,
    }

    public enum DirectorUpdateMode
    {
        DSPClock = 0,
        GameTime = 1,
        UnscaledGameTime = 2,
        Manual = 3,
    }

    public struct FrameData
    {
        internal float m_DeltaTime;
        internal float m_Weight;
        internal object m_Output;

        public float deltaTime { get { return m_DeltaTime; } }
        public float weight { get { return m_Weight; } }
        public PlayableOutput output { get { return m_Output is PlayableOutputData o ? new PlayableOutput(o) : PlayableOutput.Null; } }
    }

    internal sealed class PlayableData
    {
        internal PlayableGraphData Graph;
        internal double Time;
        internal double Speed = 1.0;
        internal double Duration = double.MaxValue;
        internal bool Destroyed;
        internal PlayState State = PlayState.Playing;
        internal readonly List<PlayableData> Inputs = new List<PlayableData>();
        internal readonly List<float> Weights = new List<float>();
        internal readonly List<PlayableData> Outputs = new List<PlayableData>();
        internal PlayableBehaviour Behaviour;
        internal AnimationClip Clip;
        internal ulong EvaluatedFrame;
    }

    internal sealed class PlayableOutputData
    {
        internal PlayableGraphData Graph;
        internal string Name;
        internal PlayableData Source;
        internal float Weight = 1f;
        internal Object Target;
        internal bool Destroyed;
    }

    internal sealed class PlayableGraphData
    {
        internal string Name;
        internal bool Playing;
        internal bool Destroyed;
        internal DirectorUpdateMode Mode = DirectorUpdateMode.GameTime;
        internal readonly List<PlayableData> Playables = new List<PlayableData>();
        internal readonly List<PlayableOutputData> Outputs = new List<PlayableOutputData>();
        internal ulong Frame;
    }

    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    public interface IPlayableOutput
    {
        PlayableOutputHandle GetHandle();
    }

    public interface IPlayableBehaviour
    {
        void OnGraphStart(Playable playable);
        void OnGraphStop(Playable playable);
        void OnPlayableDestroy(Playable playable);
        void OnBehaviourPlay(Playable playable, FrameData info);
        void OnBehaviourPause(Playable playable, FrameData info);
        void PrepareFrame(Playable playable, FrameData info);
        void ProcessFrame(Playable playable, FrameData info, object playerData);
    }

    public struct PlayableHandle : IEquatable<PlayableHandle>
    {
        internal readonly PlayableData m_Data;

        internal PlayableHandle(PlayableData data) { m_Data = data; }

        public static PlayableHandle Null { get { return new PlayableHandle(null); } }

        internal bool IsValid() { return m_Data != null && !m_Data.Destroyed && !m_Data.Graph.Destroyed; }

        public static bool operator ==(PlayableHandle x, PlayableHandle y) { return ReferenceEquals(x.m_Data, y.m_Data); }
        public static bool operator !=(PlayableHandle x, PlayableHandle y) { return !ReferenceEquals(x.m_Data, y.m_Data); }
        public bool Equals(PlayableHandle other) { return ReferenceEquals(m_Data, other.m_Data); }
        public override bool Equals(object p) { return p is PlayableHandle h && Equals(h); }
        public override int GetHashCode() { return m_Data != null ? m_Data.GetHashCode() : 0; }
    }

    public struct PlayableOutputHandle : IEquatable<PlayableOutputHandle>
    {
        internal readonly PlayableOutputData m_Data;

        internal PlayableOutputHandle(PlayableOutputData data) { m_Data = data; }

        public static PlayableOutputHandle Null { get { return new PlayableOutputHandle(null); } }

        internal bool IsValid() { return m_Data != null && !m_Data.Destroyed && !m_Data.Graph.Destroyed; }

        public static bool operator ==(PlayableOutputHandle x, PlayableOutputHandle y) { return ReferenceEquals(x.m_Data, y.m_Data); }
        public static bool operator !=(PlayableOutputHandle x, PlayableOutputHandle y) { return !ReferenceEquals(x.m_Data, y.m_Data); }
        public bool Equals(PlayableOutputHandle other) { return ReferenceEquals(m_Data, other.m_Data); }
        public override bool Equals(object p) { return p is PlayableOutputHandle h && Equals(h); }
        public override int GetHashCode() { return m_Data != null ? m_Data.GetHashCode() : 0; }
    }

    public struct Playable : IPlayable, IEquatable<Playable>
    {
        readonly PlayableHandle m_Handle;

        internal Playable(PlayableData data) { m_Handle = new PlayableHandle(data); }
        public Playable(PlayableHandle handle) { m_Handle = handle; }

        public static Playable Null { get { return new Playable(PlayableHandle.Null); } }

        public static Playable Create(PlayableGraph graph, int inputCount = 0)
        {
            PlayableData data = graph.NewPlayable();
            PlayableExtensions.SetInputCountOf(data, inputCount);
            return new Playable(data);
        }

        public PlayableHandle GetHandle() { return m_Handle; }

        public bool Equals(Playable other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object other) { return other is Playable p && Equals(p); }
        public override int GetHashCode() { return m_Handle.GetHashCode(); }
    }

    public struct PlayableOutput : IPlayableOutput, IEquatable<PlayableOutput>
    {
        readonly PlayableOutputHandle m_Handle;

        internal PlayableOutput(PlayableOutputData data) { m_Handle = new PlayableOutputHandle(data); }
        public PlayableOutput(PlayableOutputHandle handle) { m_Handle = handle; }

        public static PlayableOutput Null { get { return new PlayableOutput(PlayableOutputHandle.Null); } }

        public PlayableOutputHandle GetHandle() { return m_Handle; }

        public bool Equals(PlayableOutput other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object other) { return other is PlayableOutput p && Equals(p); }
        public override int GetHashCode() { return m_Handle.GetHashCode(); }
    }

    public abstract class PlayableBehaviour : IPlayableBehaviour, ICloneable
    {
        public virtual void OnGraphStart(Playable playable) {}
        public virtual void OnGraphStop(Playable playable) {}
        public virtual void OnPlayableDestroy(Playable playable) {}
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) {}
        public virtual void OnBehaviourPause(Playable playable, FrameData info) {}
        public virtual void PrepareFrame(Playable playable, FrameData info) {}
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) {}
        public virtual object Clone() { return MemberwiseClone(); }
    }

    public struct ScriptPlayable<T> : IPlayable, IEquatable<ScriptPlayable<T>> where T : class, IPlayableBehaviour, new()
    {
        readonly PlayableHandle m_Handle;

        internal ScriptPlayable(PlayableData data) { m_Handle = new PlayableHandle(data); }

        public static ScriptPlayable<T> Null { get { return new ScriptPlayable<T>(null); } }

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return Create(graph, new T(), inputCount);
        }

        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            PlayableData data = graph.NewPlayable();
            PlayableExtensions.SetInputCountOf(data, inputCount);
            // The given template instance itself becomes the playable's behaviour, unlike Unity,
            // which stores a clone of the template, so one template passed to several Create calls
            // is shared by all of them in this stub.
            T behaviour = template ?? new T();
            data.Behaviour = behaviour as PlayableBehaviour;
            return new ScriptPlayable<T>(data);
        }

        public PlayableHandle GetHandle() { return m_Handle; }

        public T GetBehaviour() { return m_Handle.m_Data != null ? m_Handle.m_Data.Behaviour as T : null; }

        public static implicit operator Playable(ScriptPlayable<T> playable) { return new Playable(playable.GetHandle()); }
        public static explicit operator ScriptPlayable<T>(Playable playable) { return new ScriptPlayable<T>(playable.GetHandle().m_Data); }

        public bool Equals(ScriptPlayable<T> other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object other) { return other is ScriptPlayable<T> p && Equals(p); }
        public override int GetHashCode() { return m_Handle.GetHashCode(); }
    }

    public struct ScriptPlayableOutput : IPlayableOutput
    {
        readonly PlayableOutputHandle m_Handle;

        internal ScriptPlayableOutput(PlayableOutputData data) { m_Handle = new PlayableOutputHandle(data); }

        public static ScriptPlayableOutput Null { get { return new ScriptPlayableOutput(null); } }

        public static ScriptPlayableOutput Create(PlayableGraph graph, string name)
        {
            return new ScriptPlayableOutput(graph.NewOutput(name));
        }

        public PlayableOutputHandle GetHandle() { return m_Handle; }

        public static implicit operator PlayableOutput(ScriptPlayableOutput output) { return new PlayableOutput(output.GetHandle()); }
    }

    public struct PlayableGraph
    {
        static readonly List<PlayableGraphData> s_Graphs = new List<PlayableGraphData>();

        readonly PlayableGraphData m_Data;

        internal PlayableGraph(PlayableGraphData data) { m_Data = data; }

        internal PlayableGraphData Data { get { return m_Data; } }

        public static PlayableGraph Create() { return Create(null); }

        public static PlayableGraph Create(string name)
        {
            var data = new PlayableGraphData { Name = name };
            s_Graphs.Add(data);
            return new PlayableGraph(data);
        }

        internal static void ResetAll() { s_Graphs.Clear(); }

        public bool IsValid() { return m_Data != null && !m_Data.Destroyed; }
        public bool IsPlaying() { return IsValid() && m_Data.Playing; }

        public void SetTimeUpdateMode(DirectorUpdateMode value) { CheckValid(); m_Data.Mode = value; }

        public Playable GetRootPlayable(int index)
        {
            List<PlayableData> roots = m_Data.Playables.FindAll(p => p.Outputs.Count == 0);
            return index >= 0 && index < roots.Count ? new Playable(roots[index]) : Playable.Null;
        }

        public void Play()
        {
            CheckValid();
            if (m_Data.Playing)
                return;
            m_Data.Playing = true;
            ForEachBehaviour((b, p) => b.OnGraphStart(p));
        }

        public void Stop()
        {
            if (!IsValid() || !m_Data.Playing)
                return;
            m_Data.Playing = false;
            ForEachBehaviour((b, p) => b.OnGraphStop(p));
        }

        public void Evaluate() { Evaluate(0f); }

        public void Evaluate(float deltaTime)
        {
            CheckValid();
            Run(m_Data, deltaTime);
        }

        public void Destroy()
        {
            if (!IsValid())
                return;
            if (m_Data.Playing)
                Stop();
            foreach (PlayableData p in m_Data.Playables.ToArray())
                DestroyData(p);
            foreach (PlayableOutputData o in m_Data.Outputs)
                o.Destroyed = true;
            m_Data.Destroyed = true;
            s_Graphs.Remove(m_Data);
        }

        public bool Connect<U, V>(U source, int sourceOutputPort, V destination, int destinationInputPort)
            where U : struct, IPlayable
            where V : struct, IPlayable
        {
            return PlayableExtensions.ConnectData(destination.GetHandle().m_Data, destinationInputPort, source.GetHandle().m_Data);
        }

        public void Disconnect<U>(U input, int inputPort) where U : struct, IPlayable
        {
            PlayableExtensions.DisconnectData(input.GetHandle().m_Data, inputPort);
        }

        internal void DestroyData(PlayableData data)
        {
            var playable = new Playable(data);
            if (data.Behaviour != null)
            {
                try { data.Behaviour.OnPlayableDestroy(playable); }
                catch (Exception e) { Debug.LogException(e); }
            }
            for (int i = 0; i < data.Inputs.Count; i++)
                PlayableExtensions.DisconnectData(data, i);
            foreach (PlayableData parent in data.Outputs.ToArray())
            {
                int index = parent.Inputs.IndexOf(data);
                if (index >= 0)
                    PlayableExtensions.DisconnectData(parent, index);
            }
            foreach (PlayableOutputData o in data.Graph.Outputs)
            {
                if (o.Source == data)
                    o.Source = null;
            }
            data.Destroyed = true;
            data.Graph.Playables.Remove(data);
        }

        void ForEachBehaviour(Action<PlayableBehaviour, Playable> call)
        {
            foreach (PlayableData p in m_Data.Playables.ToArray())
            {
                if (p.Behaviour == null || p.Destroyed)
                    continue;
                try { call(p.Behaviour, new Playable(p)); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        void CheckValid()
        {
            if (!IsValid())
                throw new InvalidOperationException("This PlayableGraph is invalid.");
        }

        internal PlayableData NewPlayable()
        {
            CheckValid();
            var data = new PlayableData { Graph = m_Data };
            m_Data.Playables.Add(data);
            return data;
        }

        internal PlayableOutputData NewOutput(string name)
        {
            CheckValid();
            var data = new PlayableOutputData { Graph = m_Data, Name = name };
            m_Data.Outputs.Add(data);
            return data;
        }

        // Called by the player loop once a frame, after Update.
        internal static void EvaluatePlaying(float gameDelta, float unscaledDelta)
        {
            foreach (PlayableGraphData g in s_Graphs.ToArray())
            {
                if (g.Destroyed || !g.Playing || g.Mode == DirectorUpdateMode.Manual)
                    continue;
                // DSPClock graphs advance by the unscaled frame delta in this stub, unlike Unity,
                // which drives DSPClock graphs from the audio DSP clock.
                Run(g, g.Mode == DirectorUpdateMode.GameTime ? gameDelta : unscaledDelta);
            }
        }

        // One evaluation: from each output down its connected inputs, every playable is prepared
        // once, playing ones advance by the frame time scaled by their speed, then processed.
        static void Run(PlayableGraphData g, float deltaTime)
        {
            g.Frame++;
            var order = new List<KeyValuePair<PlayableData, FrameData>>();
            foreach (PlayableOutputData o in g.Outputs.ToArray())
            {
                if (o.Destroyed || o.Source == null)
                    continue;
                Prepare(g, o, o.Source, deltaTime, 1.0, o.Weight, order);
            }
            foreach (KeyValuePair<PlayableData, FrameData> item in order)
            {
                PlayableData p = item.Key;
                if (p.Behaviour == null || p.Destroyed)
                    continue;
                var output = (PlayableOutputData)item.Value.m_Output;
                try { p.Behaviour.ProcessFrame(new Playable(p), item.Value, output != null ? output.Target : null); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void Prepare(PlayableGraphData g, PlayableOutputData o, PlayableData p, float deltaTime, double parentSpeed, float weight, List<KeyValuePair<PlayableData, FrameData>> order)
        {
            if (p == null || p.Destroyed || p.EvaluatedFrame == g.Frame)
                return;
            p.EvaluatedFrame = g.Frame;
            double speed = parentSpeed * p.Speed;
            bool playing = p.State == PlayState.Playing;
            float dt = playing ? (float)(deltaTime * speed) : 0f;
            var info = new FrameData
            {
                m_DeltaTime = dt,
                m_Weight = weight,
                m_Output = o,
            };
            if (playing)
                p.Time += dt;
            if (p.Behaviour != null)
            {
                try { p.Behaviour.PrepareFrame(new Playable(p), info); }
                catch (Exception e) { Debug.LogException(e); }
            }
            order.Add(new KeyValuePair<PlayableData, FrameData>(p, info));
            if (!playing)
                return;
            for (int i = 0; i < p.Inputs.Count; i++)
            {
                if (p.Inputs[i] != null)
                    Prepare(g, o, p.Inputs[i], deltaTime, speed, weight * p.Weights[i], order);
            }
        }
    }

    public static class PlayableExtensions
    {
        static PlayableData Data<U>(U playable) where U : struct, IPlayable
        {
            PlayableData data = playable.GetHandle().m_Data;
            if (data == null || data.Destroyed)
                throw new InvalidOperationException("This playable is not valid. It has either been destroyed or was never created.");
            return data;
        }

        public static bool IsValid<U>(this U playable) where U : struct, IPlayable { return playable.GetHandle().IsValid(); }
        public static void Destroy<U>(this U playable) where U : struct, IPlayable
        {
            PlayableData data = Data(playable);
            new PlayableGraph(data.Graph).DestroyData(data);
        }

        public static PlayableGraph GetGraph<U>(this U playable) where U : struct, IPlayable
        {
            return GraphOf(Data(playable).Graph);
        }

        static PlayableGraph GraphOf(PlayableGraphData data)
        {
            return new PlayableGraph(data);
        }

        public static void Play<U>(this U playable) where U : struct, IPlayable
        {
            PlayableData data = Data(playable);
            if (data.State == PlayState.Playing)
                return;
            data.State = PlayState.Playing;
            if (data.Behaviour != null)
                data.Behaviour.OnBehaviourPlay(new Playable(data), new FrameData());
        }

        public static void Pause<U>(this U playable) where U : struct, IPlayable
        {
            PlayableData data = Data(playable);
            if (data.State == PlayState.Paused)
                return;
            data.State = PlayState.Paused;
            if (data.Behaviour != null)
                data.Behaviour.OnBehaviourPause(new Playable(data), new FrameData());
        }

        public static double GetTime<U>(this U playable) where U : struct, IPlayable { return Data(playable).Time; }

        public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable
        {
            PlayableData data = Data(playable);
            data.Time = value;
        }

        public static void SetSpeed<U>(this U playable, double value) where U : struct, IPlayable { Data(playable).Speed = value; }


        // Curves that animate the playable's fields: the stand-in evaluates no curves.
        public static void SetAnimatedProperties<U>(this U playable, AnimationClip clip) where U : struct, IPlayable { Data(playable); }
        public static double GetDuration<U>(this U playable) where U : struct, IPlayable { return Data(playable).Duration; }

        public static int GetInputCount<U>(this U playable) where U : struct, IPlayable { return Data(playable).Inputs.Count; }
        public static void SetInputCount<U>(this U playable, int value) where U : struct, IPlayable { SetInputCountOf(Data(playable), value); }

        internal static void SetInputCountOf(PlayableData data, int count)
        {
            while (data.Inputs.Count > count)
            {
                DisconnectData(data, data.Inputs.Count - 1);
                data.Inputs.RemoveAt(data.Inputs.Count - 1);
                data.Weights.RemoveAt(data.Weights.Count - 1);
            }
            while (data.Inputs.Count < count)
            {
                data.Inputs.Add(null);
                data.Weights.Add(0f);
            }
        }

        public static void SetInputWeight<U>(this U playable, int inputIndex, float weight) where U : struct, IPlayable
        {
            PlayableData data = Data(playable);
            if (inputIndex >= 0 && inputIndex < data.Weights.Count)
                data.Weights[inputIndex] = weight;
        }

        public static void ConnectInput<U, V>(this U playable, int inputIndex, V sourcePlayable, int sourceOutputIndex)
            where U : struct, IPlayable
            where V : struct, IPlayable
        {
            ConnectData(Data(playable), inputIndex, Data(sourcePlayable));
        }

        internal static bool ConnectData(PlayableData destination, int port, PlayableData source)
        {
            if (destination == null || source == null || port < 0)
                return false;
            if (port >= destination.Inputs.Count)
                SetInputCountOf(destination, port + 1);
            if (destination.Inputs[port] != null)
            {
                Debug.LogError("Cannot connect input " + port + ": the port is already connected.");
                return false;
            }
            destination.Inputs[port] = source;
            source.Outputs.Add(destination);
            return true;
        }

        internal static void DisconnectData(PlayableData destination, int port)
        {
            if (destination == null || port < 0 || port >= destination.Inputs.Count)
                return;
            PlayableData source = destination.Inputs[port];
            if (source == null)
                return;
            destination.Inputs[port] = null;
            source.Outputs.Remove(destination);
        }
    }

    public static class PlayableOutputExtensions
    {
        static PlayableOutputData Data<U>(U output) where U : struct, IPlayableOutput
        {
            PlayableOutputData data = output.GetHandle().m_Data;
            if (data == null || data.Destroyed)
                throw new InvalidOperationException("This PlayableOutput is not valid.");
            return data;
        }

        public static void SetSourcePlayable<U, V>(this U output, V value)
            where U : struct, IPlayableOutput
            where V : struct, IPlayable
        {
            PlayableOutputData data = Data(output);
            data.Source = value.GetHandle().m_Data;
        }
    }
}
