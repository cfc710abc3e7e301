/*
 * Times a spawned effect and reports when it finishes. Update adds delta time scaled by speed and
 * timeScale to elapsedTime. When that reaches the duration given by the sub-controller, it fires
 * OnComplete once and can destroy the object. OnSpeedChanged pushes the combined speed to the
 * sub-controller and reads back its duration, so every change to speed or timeScale passes through
 * it. OnEnable resets the timer, the time scale and the callback on each activation.
 */
using ZenviRen.CommonTools;
using Melvezo;
using IxmeZa;
using Sirenix.OdinInspector;
using UnityEngine;
using System;
using UnityEngine.Playables;

namespace ZenviRen.Presentation
{
    [DisallowMultipleComponent]
    public partial class EffectController : MonoBehaviour, IHolderable
    {
        public float Speed
        {
            get
            {
                return this.speed;
            }
            set
            {
                this.speed = value;
                this.OnSpeedChanged();
            }
        }

        public bool SelfDestroyAfterComplete
        {
            get { return selfDestroyAfterComplete; }
            set
            { selfDestroyAfterComplete = value; }
        }

        public float Duration { get { return this.duration; } }

        public Action OnComplete { get; set; }

        [UnityHandler]
        void OnEnable()
        {
            this.timeScale = 1.0f;
            this.completed = false;
            this.elapsedTime = 0.0f;
            // The callback is cleared on each enable, so callers must assign OnComplete after the
            // object is enabled.
            this.OnComplete = null;
            this.OnSpeedChanged();
        }

        [UnityHandler]
        void OnDespawn()
        {
            Holder.Remove(this);
        }

        [UnityHandler]
        void Awake()
        {
            // Only objects without a PlayableDirector get a particle sub-controller. Objects with
            // one keep subController null, so OnSpeedChanged and JumpTime return early and
            // duration is never recomputed.
            if (gameObject.GetComponent<PlayableDirector>() != null)
            {
            }
            else
            {
                subController = new ParticlesSubController(gameObject);
            }
        }

        [UnityHandler]
        void Start()
        {
            this.OnSpeedChanged();
        }

        [UnityHandler]
        void Update()
        {
            if (this.completed)
            {
                return;
            }
            
            // elapsedTime counts scaled time, the same units as the particle duration. With speed
            // 2 and timeScale 0.5, a 0.1 s frame adds 0.1.
            this.elapsedTime += Time.deltaTime * (this.speed * this.timeScale);
            
            // completed stops further checks, so OnComplete fires at most once per enable.
            if (this.elapsedTime >= duration)
            {
                this.completed = true;
                if (OnComplete != null)
                {
                    OnComplete();
                }
            
                if(this.selfDestroyAfterComplete)
                {
                    EffectTool.Destroy(this.gameObject);
                }
            }
        }

        public void JumpTime(float seconds)
        {
            if (subController == null)
            {
                return;
            }
            // Elapsed time moves by the scaled amount, while the sub-controller receives the
            // unscaled seconds.
            this.elapsedTime += seconds * (this.speed * this.timeScale);
            this.subController.OnJumpTime(seconds);
        }

        public void SetTimeScale(float scale)
        {
            this.timeScale = scale;
            this.OnSpeedChanged();
        }

        public bool IsComplete()
        {
            return this.completed;
        }


        [Button]
        void OnSpeedChanged()
        {
            if (subController == null)
            {
                return;
            }

            subController.OnChangeSpeed(this.speed * this.timeScale);
            this.duration = subController.Duration;
        }

        private partial class ParticlesSubController
        {
            public ParticlesSubController(GameObject owner)
            {
                this.particles = owner.GetComponentsInChildren<ParticleSystem>();
            }

            public float Duration { get; set; }

            public void Update(float seconds)
            {

            }

            public void OnJumpTime(float seconds)
            {
                foreach(var ps in particles)
                {
                    // Each system is simulated for seconds divided by its own simulationSpeed,
                    // without restarting. Children are not simulated through their parent, because
                    // GetComponentsInChildren already put each of them in the array.
                    ps.Simulate(seconds / ps.main.simulationSpeed, false, false, true);
                }
            }

            private float GetDurationInChildren()
            {
                float maxDuration = 0.0f;
                foreach (ParticleSystem ps in this.particles)
                {
#pragma warning disable CS0618
                    // Each system counts as its duration plus its longest start delay plus its
                    // longest lifetime; 1 + 0.5 + 2 gives 3.5, so at speed 2 the effect completes
                    // after 1.75 real seconds.
                    maxDuration = Math.Max(maxDuration, ps.main.duration + ps.GetMaxStartDelay() + ps.GetMaxLifetime());
#pragma warning restore CS0618
                }
                return maxDuration;
            }

            public void OnChangeSpeed(float speed)
            {
                foreach(ParticleSystem ps in this.particles)
                {
                    var main = ps.main;
                    // With unscaled time turned off, the particles also follow Time.timeScale, as
                    // Update's Time.deltaTime does.
                    main.useUnscaledTime = false;
                    main.simulationSpeed = speed;
                }

                this.Duration = GetDurationInChildren();
            }
        }

        private partial class TimelineSubController
        {
            public TimelineSubController(GameObject owner)
            {
                this.timeScale = 1.0f;
                this.director = owner.GetComponent<PlayableDirector>();
                // Manual mode stops the director from advancing by itself; time moves only through
                // Update and OnJumpTime, each followed by Evaluate.
                this.director.timeUpdateMode = DirectorUpdateMode.Manual;
            }

            public float Duration { get; set; }

            public void Update(float seconds)
            {
                this.director.time += seconds * timeScale;
                this.director.Evaluate();
            }

            public void OnJumpTime(float seconds)
            {
                this.director.time += seconds;
                this.director.Evaluate();
            }

            public void OnChangeSpeed(float speed)
            {
                this.timeScale = speed;
                // The duration comes from the timeline's own length and is not divided by speed.
                this.Duration = (float)this.director.duration;
            }
        }
    }
}
