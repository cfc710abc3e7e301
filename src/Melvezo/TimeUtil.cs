/*
 * Timing helpers. Timer measures real time from a base point and has a shared static instance for
 * quick measurements. PeriodicUpdate runs an action repeatedly, and LingeredUpdate runs one once
 * after a delay. Each can either add up deltas passed in by the caller or poll a Clock. Clock maps
 * a ClockType to a time source. TimeTracker is a mutable struct that works out elapsed time,
 * progress and period checks from a Clock, with an optional start delay.
 */
using System;

using UnityEngine;

namespace Melvezo
{
    public class Timer
    {
        public float BaseTime = 0.0f;

        public Timer()
        {
            Reset();
        }

        public float Elapsed
        {
            get { return TimeEx.RealtimeSinceStartup - BaseTime; }
        }

        public void Reset()
        {
            BaseTime = TimeEx.RealtimeSinceStartup;
        }

        /// <summary>
        /// Local time with the milliseconds padded to four digits, for example 09:05:03:0042.
        /// </summary>
        public static string NowString()
        {
            DateTime now = DateTime.Now;

            return $"{now.Hour:D2}:{now.Minute:D2}:{now.Second:D2}:{now.Millisecond:D4}";
        }

        /// <summary>
        /// One shared instance, so a BeginMeasure call restarts any measurement already running on
        /// it.
        /// </summary>
        public static Timer Instance = new Timer();

        public static void BeginMeasure()
        {
            Instance.Reset();
        }

        public static float EndMeasure()
        {
            return Instance.Elapsed;
        }
    }

    public class PeriodicUpdate
    {
        public Action   Action;
        public float    Period;
        public float    TimeElapsed = 0.0f;
        public float    BaseTime;
        public ClockType ClockType = ClockType.UnityFrameTime;

        /// <summary>
        /// Leaves Action null and Period at 0, so Reset must be called before Update.
        /// </summary>
        public PeriodicUpdate()
        {

        }

        public PeriodicUpdate(Action action, float period, ClockType clockType = ClockType.UnityFrameTime)
        {
            Reset(action, period, clockType);
        }

        public void Reset(Action action, float period, ClockType clockType = ClockType.UnityFrameTime)
        {
            Action = action;
            Period = period;
            TimeElapsed = 0.0f;
            ClockType = clockType;
            BaseTime = Clock.Time(clockType);
        }

        /// <summary>
        /// Use either this form or the parameterless Update on one object, not both. Each form
        /// keeps its own state, and each fires at most once per call.
        /// </summary>
        public void Update(float delta)
        {
            TimeElapsed += delta;

            if (TimeElapsed >= Period)
            {
                // The leftover time is kept. With Period 1, elapsed 0.7 plus a delta of 0.5 makes
                // 1.2, which fires and leaves 0.2. A large delta fires once, and its remainder
                // lets the following calls catch up.
                TimeElapsed -= Period;
                Action();
            }
        }

        public void Update()
        {
            float time = Clock.Time(ClockType);

            if (time - BaseTime >= Period)
            {
                // The base moves to the current time, not forward by one Period, so any lateness
                // is dropped and later firings shift by it.
                BaseTime = time;
                Action();
            }
        }
    }

    /// <summary>
    /// Runs Action once, when Delay has passed. Executed blocks further runs until a Reset.
    /// </summary>
    public class LingeredUpdate
    {
        public Action   Action;
        public float    Delay;
        public float    TimeElapsed = 0.0f;
        public float    BaseTime;
        public bool     Executed = false;
        public ClockType ClockType = ClockType.UnityFrameTime;

        public LingeredUpdate()
        {

        }

        public LingeredUpdate(Action action, float delay, ClockType clockType = ClockType.UnityFrameTime)
        {
            Reset(action, delay, clockType);
        }

        public void Reset(Action action, float delay, ClockType clockType = ClockType.UnityFrameTime)
        {
            Action = action;
            Delay = delay;
            TimeElapsed = 0.0f;
            ClockType = clockType;
            BaseTime = Clock.Time(clockType);
            Executed = false;
        }

        /// <summary>
        /// Restarts the countdown but keeps the current Action and ClockType.
        /// </summary>
        public void Reset(float delay)
        {
            Delay = delay;
            TimeElapsed = 0.0f;
            BaseTime = Clock.Time(ClockType);
            Executed = false;
        }

        public void Update(float delta)
        {
            if (Executed)
            {
                return;
            }

            TimeElapsed += delta;

            if (TimeElapsed >= Delay)
            {
                // Action runs before Executed is set. If Action throws, the flag stays false and
                // the next Update runs it again.
                Action();
                Executed = true;
            }
        }

        public void Update()
        {
            if (Executed)
            {
                return;
            }

            float time = Clock.Time(ClockType);

            if (time - BaseTime >= Delay)
            {
                Action();
                Executed = true;
            }
        }
    }

    /// <summary>
    /// Time values are in seconds. The DateTime source counts from when the static baseTime was
    /// set, at Clock type initialization.
    /// </summary>
    public struct Clock
    {
        private static DateTime baseTime = DateTime.Now;
        
        public ClockType Type;

        public Clock(ClockType type = ClockType.UnityFrameTime)
        {
            Type = type;
        }

        public float GetTime()
        {
            return Time(Type);
        }
        
        public static float Time(ClockType type)
        {
            switch (type)
            {
                case ClockType.UnityRealtime:
                    return TimeEx.RealtimeSinceStartup;
                
                case ClockType.UnityFrameTime:
                    return UnityEngine.Time.time;

                case ClockType.UnityFixedFrameTime:
                    return UnityEngine.Time.fixedTime;
                
                case ClockType.DateTime:
                // Any ClockType value not listed above also falls back to wall-clock time.
                default:
                    return (float)(System.DateTime.Now - baseTime).TotalSeconds;
            }
        }
    }

    /// <summary>
    /// Because this is a mutable struct, calling Reset or IsPeriodOver on a copy (such as a value
    /// returned from a property) does not change the original.
    /// </summary>
    public struct TimeTracker
    {
        public Clock Clock;

        public float BaseTime;
        public float Interval;
        public float StartDelay;

        public float CurrentTime
        {
            get { return Clock.GetTime(); }
        }

        public float ElapsedTime
        {
            // Stays at zero during the start delay. For example, with base 10 and delay 2, the
            // value is 0 at time 11 and 1.5 at time 13.5.
            get { return Mathf.Max(Clock.GetTime() - BaseTime - StartDelay, 0.0f); }
        }

        public float IntervalRate
        {
            // Not clamped, so it goes above 1 once the interval has passed. An Interval of 0 gives
            // infinity, or NaN while elapsed is 0.
            get { return ElapsedTime / Interval; }
        }

        public float IntervalRate01
        {
            get { return Mathf.Clamp01(IntervalRate); }
        }

        public float InverseIntervalRate01
        {
            get { return 1 - Mathf.Clamp01(ElapsedTime / Interval); }
        }

        public bool IsIntervalOver
        {
            get
            {
                return ElapsedTime >= Interval;
            }
        }

        public bool IsStarted
        {
            get
            {
                // False during the start delay and at the exact moment it ends.
                return ElapsedTime > 0.0f;
            }
        }

        // 한번 체크 후 BaseTime 갱신
        public bool IsPeriodOver
        {
            get
            {
                bool isOver = ElapsedTime >= Interval;
                if (isOver)
                {
                    // Moves the base forward by exactly one Interval, so lateness carries over.
                    // With Interval 1 and a check at 2.5 elapsed, the next check sees 1.5 and
                    // fires again at once.
                    BaseTime += Interval;
                }

                return isOver;
            }
        }

        /// <summary>
        /// Sets Interval to 1 because a default TimeTracker would have an Interval of 0.
        /// </summary>
        public static TimeTracker Create(ClockType clockType = ClockType.UnityFrameTime)
        {
            TimeTracker tt = new TimeTracker();
            tt.Clock = new Clock(clockType);
            tt.StartDelay = 0.0f;
            tt.Interval = 1f;
            tt.Reset();

            return tt;
        }

        public static TimeTracker Create(float interval, ClockType clockType = ClockType.UnityFrameTime)
        {
            TimeTracker tt = new TimeTracker();
            tt.Clock = new Clock(clockType);
            tt.StartDelay = 0.0f;
            tt.Interval = interval;
            tt.Reset();

            return tt;
        }

        public static TimeTracker Create(float startDelay, float interval, ClockType clockType = ClockType.UnityFrameTime)
        {
            TimeTracker tt = new TimeTracker();
            tt.Clock = new Clock(clockType);
            tt.StartDelay = startDelay;
            tt.Interval = interval;
            tt.Reset();

            return tt;
        }

        /// <summary>
        /// Restarts from the current time, so StartDelay applies again from now.
        /// </summary>
        public void Reset()
        {
            BaseTime = Clock.GetTime();
        }

        public void Reset(float interval)
        {
            BaseTime = Clock.GetTime();
            Interval = interval;
        }

        public void Reset(float startDelay, float interval)
        {
            BaseTime = Clock.GetTime();
            StartDelay = startDelay;
            Interval = interval;
        }
    }
}
