/*
 * Drives Animator clips from device tilt through a PlayableGraph instead of an animator
 * controller. OnEnable builds the graph, with one paused clip per configured animation, each fed
 * into a mixer at full weight. FixedUpdate feeds Input.acceleration into a short and a long moving
 * average and keeps their difference. Update turns that difference, weighted per axis by
 * sensitivity, into a time for each clip, so the pose follows recent motion rather than steady
 * gravity.
 */
using System;
using Melvezo;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.EventSystems;
using UnityEngine.Playables;



namespace ZenviRen.UI
{
    [RequireComponent(typeof(Animator))]
    public class UISensorAnimator : UIBehaviour
    {
        [Serializable]
        public enum SensorType
        {
            AccelX,
            AccelY,
            AccelZ,
            
        }

        [Serializable]
        public class SensorSource
        {
            [HideLabel]
            [HorizontalGroup(0)]
            public SensorType SensorType;
            [HideLabel]
            [HorizontalGroup(0)]
            public float Sensitivity;
        }

        [Serializable]
        public class SensorAnimation
        {
            [BoxGroup("Clip", false)]
            public AnimationClip Clip;
            [NonSerialized]
            public AnimationClipPlayable PlayableClip;

            /// <summary>
            /// The weighted axis values are summed, so an empty array gives a value of 0.
            /// </summary>
            public SensorSource[] Sensors = new SensorSource[0];
        }

        PlayableGraph playableGraph;
        AnimationMixerPlayable mixerPlayable;

        /// <summary>
        /// Fixed-size sample buffer with a running sum. Each new sample replaces the slot at
        /// sampleIndex, and the old slot's value is subtracted from the sum. Until the buffer has
        /// filled, the sum is divided by the count stored so far. Slots start at zero, so early
        /// subtractions remove nothing. For example, with size 3, adding (1,0,0) and then (3,0,0)
        /// gives a sum of (4,0,0), a count of 2 and a Value of (2,0,0). The size must be at least
        /// 1, because a zero-length buffer makes AddSample index out of range.
        /// </summary>
        public class MovingAverage
        {
            int sampleCount;
            int sampleIndex;
            Vector3[] samples;
            Vector3 sampleSum;

            public int SampleCount
            {
                get { return samples.Length; }
            }

            public Vector3 Value { get; private set; }

            public MovingAverage(int sampleSize)
            {
                samples = new Vector3[sampleSize];
            }

            public void AddSample(Vector3 sample)
            {
                sampleSum += sample - samples[sampleIndex];

                samples[sampleIndex] = sample;
                sampleIndex = sampleIndex.RotateInc(samples.Length);

                if (sampleCount < samples.Length)
                    sampleCount++;

                Value = sampleSum/sampleCount;
            }
        }

        MovingAverage shortTerm;
        MovingAverage longTerm;
        Vector3 acceleration;

        [Title("Animations")]
        [SerializeField]
        [DisableInPlayMode]
        [ListDrawerSettings(OnBeginListElementGUI = "BeginDrawListElement", OnEndListElementGUI = "EndDrawListElement")]
        SensorAnimation[] animations = new SensorAnimation[0];

        
        [Title("Sample Options")]
        [SerializeField]
        [DisableInPlayMode, LabelWidth(200)]
        int shortTermSampleCount = 3;
        [SerializeField]
        [DisableInPlayMode, LabelWidth(200)]
        int longTermSampleCount = 50;

        protected override void OnEnable()
        {
            base.OnEnable();

            shortTerm = new MovingAverage(shortTermSampleCount);
            longTerm = new MovingAverage(longTermSampleCount);

            playableGraph = PlayableGraph.Create();

            Animator anim = GetComponent<Animator>();
            // Clearing the controller leaves the graph output as the Animator's only driver.
            anim.runtimeAnimatorController = null;

            AnimationPlayableOutput animOutput = AnimationPlayableOutput.Create(playableGraph, "Animation", anim);

            // The mixer gets exactly one input per configured animation.
            mixerPlayable = AnimationMixerPlayable.Create(playableGraph, animations.Length);

            animOutput.SetSourcePlayable(mixerPlayable);

            for (int i = 0; i < animations.Length; i++)
            {
                SensorAnimation animation = animations[i];
                AnimationClipPlayable playableClip = AnimationClipPlayable.Create(playableGraph, animation.Clip);
                // Paused so the clip never advances on its own; only SetTime in Update moves it.
                playableClip.Pause();

                animation.PlayableClip = playableClip;

                playableGraph.Connect(playableClip, 0, mixerPlayable, i);
                // Every input is at weight 1, so all clips act on the Animator at once.
                mixerPlayable.SetInputWeight(i, 1);
            }
            
            playableGraph.Play();
        }

        protected override void OnDisable()
        {
            // Destroying the graph here means each enable builds a new graph and new averages, so
            // earlier samples are lost.
            playableGraph.Destroy();

            base.OnDisable();
        }

        [UnityHandler]
        void Update()
        {
            foreach (var anim in animations)
            {
                float rawSensorValue = GetSensorsValue(anim.Sensors);
                float sensorValue = Number.Proportion(-1, rawSensorValue, 1, 0, 1);
                            

                // The clip is paused, so this time alone decides which pose is shown.
                anim.PlayableClip.SetTime(sensorValue);
            }
        }

        [UnityHandler]
        void FixedUpdate()
        {            
            Vector3 rawAccel = Input.acceleration;
            shortTerm.AddSample(rawAccel);
            longTerm.AddSample(rawAccel);

            // The short average (3 samples by default) follows recent motion, and the long one
            // (50) follows the slow baseline. A device held still reaches equal averages and an
            // acceleration of zero. Sampling happens in FixedUpdate, so it follows the fixed
            // timestep, not the frame rate.
            acceleration = shortTerm.Value - longTerm.Value;
        }

        float GetSensorsValue(SensorSource[] sensorSources)
        {
            float value = 0;
            
            foreach (var sensor in sensorSources)
            {
                value += GetSensorValue(sensor.SensorType)*sensor.Sensitivity;
            }

            return value;
        }

        float GetSensorValue(SensorType sensorType)
        {
            switch (sensorType)
            {
                case SensorType.AccelX:
                    return acceleration.x;
                case SensorType.AccelY:
                    return acceleration.y;
                case SensorType.AccelZ:
                    return acceleration.z;
                default:
                    // Any value outside the three axes throws.
                    throw new ArgumentOutOfRangeException(nameof(sensorType), sensorType, null);
            }
        }
    }
}
