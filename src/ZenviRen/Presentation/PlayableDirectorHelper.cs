/*
 * Wraps the PlayableDirector on the same object with its own play/pause state, a start delay, a
 * time scale and completion tracking. Initialize caches the asset's tracks (turning SectionTrack
 * clips into named time ranges) and the GameObjects and particle systems bound to them, then
 * leaves the director paused at its start. Each frame, Update counts down any delay and, while
 * playing, adds game time to passedTime. Once passedTime reaches the scaled duration, it runs
 * ActionPool's pending actions and then onComplete. JumpTime, PlaySection and the binding setters
 * move the timeline or swap bound objects, and the setters mark the object cache for a rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Timeline;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Object = UnityEngine.Object;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// PlayableDirector를 사용할 때 자주 쓰이는 기능을 모은 컴포넌트
    /// </summary>
    [DisallowMultipleComponent,RequireComponent(typeof(PlayableDirector))]
    public partial class PlayableDirectorHelper : MonoBehaviour, IHolderable
    {
        public float Duration
        {
            // Reading Duration before Awake initializes first. If the asset is missing, Initialize
            // returns early and every later read tries again.
            get
            {
                if (!isInitialized)
                {
                    Initialize();
                }

                return duration;
            }
        }

        /// <summary>
        /// Both flags follow helperState, which only Play and Pause set, not the director's own
        /// state; Skip and reaching the end leave IsPlaying as it was.
        /// </summary>
        public bool IsPlaying => helperState == DirectorHelperState.Playing; 
        public bool IsPaused => helperState == DirectorHelperState.Paused;
        private PlayableDirector director
        {
            // GetComponent repeats only while no PlayableDirector has been cached.
            get
            {
                if (director_ == null)
                {
                    director_ = GetComponent<PlayableDirector>();
                }

                return director_;
            }
        }

        private PlayableDirector director_;

        public float TimeScale => timeScale;
        private float Delay
        {
            // Negative values are clamped to zero and written back, so a countdown that overshoots
            // or a negative setter value reads as no delay.
            get
            {
                if (delay < 0)
                {
                    delay = 0;
                }
                
                return delay;
            }

            set
            {
                delay = value;
            }
        }

        /// <summary>
        /// Set by the binding setters; the next GetObjects call rebuilds the bound-object cache and
        /// clears this flag.
        /// </summary>
        public bool RefreshCachedObjectsLater { get; set; }

        private void Awake()
        {
            Initialize();
        }

        /// <summary>
        /// 타임라인 컴포넌트 초기화 
        /// </summary>
        public void Initialize()
        {
            if (director == null)
            {
                return;
            }
            
            if (isInitialized)
            {
                return;
            }
            
            // Everything below runs once. A missing asset returns before isInitialized is set, so
            // a later call retries.
            isComplete = false;
            timeScale = 1;
            bool isNull = AssetNotNullTest();
            if (!isNull)
            {
                return;
            }
            
            // GetTracks must run before GetObjects, which walks the cached outputs. GetObjects
            // must run before AddParticlesToHolder, which reads the particles it collected.
            GetTracks();
            GetObjects();
            
            SetAnimatorsNull();
            AddParticlesToHolder();
            
            // Play followed at once by Pause leaves the director paused at time 0 with its
            // playable graph built, so SetTimeScale can reach the root playable.
            Play();
            Pause();

            // timeScale is 1 here, so a 10 s asset gives duration 10; SetTimeScale rescales it
            // later.
            duration = ((float) director.duration) / timeScale;
            RefreshCachedObjectsLater = false;
            
            // GameTime mode makes the director advance with Time.deltaTime, the same clock Update
            // adds to passedTime.
            director.timeUpdateMode = DirectorUpdateMode.GameTime;
            
            isInitialized = true;
        }

        
        /// <summary>
        /// 타임라인의 Playable Director와 메인 에셋이 존재하는지 테스트합니다.
        /// 만약 하나라도 Null이면 false를 반환합니다.
        /// </summary>
        private bool AssetNotNullTest()
        {
            // Debug.LogException only logs, so nothing is thrown and the caller must check the
            // result.
            bool result = true;

            if (director == null)
            {
                Debug.LogException(new DirectorAssetsNullException($"{gameObject.name}은 Playable Director를 가지지 않습니다."));
                result = false;
            }
            else if (director.playableAsset == null)
            {
                Debug.LogException(new DirectorAssetsNullException($"{gameObject.name}의 Playable Asset가 null입니다. 에셋 링크가 끊긴 것 같습니다."));
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 자식 오브젝트들에 있는 애니메이터의 컨트롤러를 해제합니다.
        /// </summary>
        private void SetAnimatorsNull()
        {
            // Only children of this object are scanned, each with its inactive descendants, so an
            // Animator on this object itself is left alone.
            foreach (Transform child in transform)
            {
                var animators = child.GetComponentsInChildren<Animator>(true);
                foreach (var animator in animators)
                {
                    // The controller is removed while the component is switched off, leaving each
                    // Animator without a state machine of its own.
                    ComponentExtMethod.SetActive(animator, false);
                    animator.runtimeAnimatorController = null;
                    ComponentExtMethod.SetActive(animator, true);
                }
            }
        }

        /// <summary>
        /// 현재 가지고 있는 Playable Director의 에셋의 트랙들을 가져온다.
        /// 만약 서브 섹션으로 이루어진 섹션 트랙이라면 해당 섹션을 섹션 리스트에 담는다. 
        /// </summary>
        private List<PlayableBinding> GetTracks()
        {
            // The list is built once and every later call returns it, so tracks added to the asset
            // afterwards are not seen. SectionTrack outputs are left out, and their clips go into
            // sections by display name as (start, end) seconds. Integer track numbers in
            // SetGenericBinding therefore count only the remaining outputs.
            if (cachedOutputs == null)
            {
                cachedOutputs = new List<PlayableBinding>();
                foreach (var output in director.playableAsset.outputs)
                {
                    if (output.sourceObject is SectionTrack track)
                    {
                        foreach (var clip in track.GetClips())
                        {
                            sections.Add(clip.displayName, new KeyValuePair<float, float>((float)clip.start, (float)clip.end));
                        }
                    }
                    else
                    {
                        cachedOutputs.Add(output);
                    }
                }
            }
            return cachedOutputs;
        }
        
        /// <summary>
        /// 현재 Playable Director가 가진 트랙들에 바인딩 된 게임 오브젝트를 가져온다.
        /// 바인딩 된 게임 오브젝트가 없는 트랙은 건너뛴다.
        /// </summary>
        private List<GameObject> GetObjects()
        {
            // Only GameObject bindings are cached. A ParticleSystem on the bound object itself is
            // also collected for the Holder.
            Action<PlayableBinding> findGameObjects = track =>
            {
                var obj = director.GetGenericBinding(track.sourceObject) as GameObject;
                if (obj != null)
                {
                    cachedGameObjects.Add(obj);
                    var particle = obj.GetComponent<ParticleSystem>();
                    if (particle != null)
                    {
                        cachedParticles.Add(particle);
                    }
                }
            };
            
            // Rebuilds when a setter flagged a change or the cache is empty. If no track binds a
            // GameObject, the list stays empty and the scan repeats on every call.
            if (RefreshCachedObjectsLater || cachedGameObjects.Count == 0)
            {
                cachedGameObjects.Clear();
                foreach (var track in GetTracks())
                {
                    findGameObjects(track);
                }

                RefreshCachedObjectsLater = false;
            }

            return cachedGameObjects;
        }

        /// <summary>
        /// Initialize calls this one and OnDestroy calls RemoveParticlesFromHolder, both over the
        /// same cachedParticles list.
        /// </summary>
        private void AddParticlesToHolder()
        {
            foreach (var particle in cachedParticles)
            {
                Holder.Add(particle);
            }
        }
        
        private void RemoveParticlesFromHolder()
        {
            foreach (var particle in cachedParticles)
            {
                Holder.Remove(particle);
            }
        }

        private void OnDestroy()
        {
            timelineScriptObjects.Clear();
            RemoveParticlesFromHolder();
        }
        
        
        /// <summary>
        /// 타임라인이 끝났을 때 발생하는 이벤트를 정의합니다. 
        /// </summary>
        public void SetOnComplete(Action onTimelineComplete)
        {
            // Replaces any chained callbacks; passing null removes them.
            onComplete = onTimelineComplete;
        }

        /// <summary>
        /// 타임라인이 끝났을 때 발생하는 이벤트를 추가합니다. 
        /// </summary>
        public void AddOnComplete(Action onTimelineCOmplete)
        {
            if (onComplete == null)
            {
                SetOnComplete(onTimelineCOmplete);
                return;
            }

            // The earlier delegate is captured and run first, so callbacks fire in the order they
            // were added.
            Action formerOnComplete = onComplete;
            onComplete = () =>
            {
                formerOnComplete();
                onTimelineCOmplete();
            };
        }


        /// <summary>
        /// 타임라인의 재생을 잠시 멈춥니다.
        /// 다시 재생하려면 Resume() 메소드를 호출해 주어야 합니다. 
        /// </summary>
        public void Pause()
        {
            if (director == null)
            {
                return;
            }
            
            director.Pause();
            helperState = DirectorHelperState.Paused;
        }
        
        /// <summary>
        /// 타임라인 재개. 
        /// </summary>
        public void Resume()
        {
            // Pause-only timeline objects are hidden before playback resumes.
            SetActivePauseTrack(false);
            Play();
        }


        public void DelayedPlay(float time)
        {
            // isWaiting gates Update's countdown, and the director stays paused until Delay
            // reaches zero. A time of zero or less skips the countdown and leaves the helper
            // paused.
            isWaiting = true;
            Pause();
            Delay = time;
        }
        
        /// <summary>
        /// 타임라인을 재생합니다. 
        /// </summary>
        public void Play()
        {
            if (director == null)
            {
                return;
            }
            
            director.Play();
            helperState = DirectorHelperState.Playing;
        }

        /// <summary>
        /// 타임라인 재생 전 상태로 리셋합니다. 
        /// </summary>
        public void Reset()
        {
            if (director == null)
            {
                return;
            }


            // Rewinds to time 0 and clears completion and elapsed time, so Update can fire
            // onComplete again. timeScale and callbacks are untouched, and the helper is left
            // paused until Play or Resume.
            Delay = 0;
            director.time = 0;
            Pause();
            isComplete = false;
            passedTime = 0;
            SetActiveTimelineObject(true);
        }

        public void Evaluate()
        {
            if (director == null)
            {
                return;
            }
            
            director.Evaluate();
        }

        /// <summary>
        /// 타임라인을 바로 끝냅니다.
        /// OnComplete Action은 doOnCompleteAction 변수로 실행유무를 조정할 수 있습니다.  
        /// </summary>
        public void Skip(bool doOnCompleteAction = true)
        {
            if (director == null)
            {
                return;
            }
            
            // Setting isComplete keeps Update from firing onComplete a second time; helperState is
            // not changed.
            director.time = director.duration;
            Delay = 0;
            isComplete = true;
            if (onComplete != null)
            {
                if (doOnCompleteAction)
                {
                    onComplete();
                }
            }
        }

        /// <summary>
        /// 문자열로 저장된 섹션들을 재생합니다.
        /// </summary>
        /// <param name="sectionName"></param>
        public void PlaySection(string sectionName, TweenCallback onComplete_ = null)
        {
            // Only one section tween runs at a time, so any previous one is killed first.
            if (tween != null)
            {
                tween.Kill();
            }
            
            var range = sections[sectionName];
            float t = range.Key;
            // This is a linear tween from the section's start to its end, lasting end minus start
            // seconds, so timeline time moves at 1x. For example, a section (2, 5) plays 2→5 over
            // 3 s, and each step goes through JumpTime, which still subtracts Delay.
            tween = DOTween.To(()=> t ,(t_)=> {
                t = t_;
                JumpTime(t_);
            }, range.Value, range.Value - range.Key);
            tween.SetEase(Ease.Linear);
            
            
            if (onComplete_ != null)
            {
                tween.OnComplete(onComplete_);
            }
            Holder.Add(tween);
        }
        
        /// <summary>
        /// 섹션 재생 중 일 때, 섹션의 특정 비율로 타임라인의 시간을 이동합니다. 
        /// </summary>
        public void JumpSectionTime(string sectionName, float t)
        {
            var range = sections[sectionName];
            // t is clamped to 0..1 before interpolating. For a section (2, 5), t = 0.5 jumps to
            // 3.5 s and t = 2 to 5 s.
            JumpTime(Mathf.Lerp(range.Key, range.Value, Mathf.Clamp(t, 0f, 1f)));
        }

        /// <summary>
        /// 타임라인의 재생 속도를 조정한다. 
        /// </summary>
        public void SetTimeScale(float scale)
        {
            timeScale = scale;
            // passedTime keeps its fraction of the run measured against the old duration. With a
            // 10 s asset at scale 1 and passedTime 4, scale 2 gives 4 / 10 * 10 / 2 = 2 and a
            // duration of 5, and Delay is halved.
            passedTime = passedTime / duration * ((float) director.duration) / scale;
            duration = ((float) director.duration) / scale;
            Delay = Delay / scale;
            
            var graph = director.playableGraph;
            // The speed reaches playback only when the graph is valid; otherwise only the values
            // above change.
            if ( graph.IsValid() )
            {
                var rootPlayable = director.playableGraph.GetRootPlayable(0) ;
                if ( rootPlayable.IsValid() )
                {
                    rootPlayable.SetSpeed(scale);
                }
            }
        }
        
        /// <summary>
        /// 타임라인의 시간을 재설정한다. 
        /// </summary>
        public void JumpTime(float seconds)
        {
            // seconds counts from before the delay, so Delay is subtracted first. Reaching the
            // asset's end runs Skip (and onComplete), but the time below is still set.
            var actualTime = seconds - Delay;

            if (actualTime >= director.duration)
            {
                Skip();
            }

            // Stored in scaled seconds to match duration: 3 s of timeline at scale 2 gives
            // passedTime 1.5.
            passedTime = actualTime / timeScale;
            
            director.time = actualTime;
            // Evaluate applies the new time immediately, even while paused.
            director.Evaluate();
        }

        public bool IsComplete()
        {
            return isComplete;
        }

        /// <summary>
        /// 타임라인 재생 시간이 끝났으면 OnComplete 액션 호출
        /// </summary>
        void Update()
        {
            // Once complete, Update does nothing until Reset clears the flag.
            if (isComplete)
            {
                return;
            }
            //경과 시간을 통해 재생 시간이 끝났는지 판단, 타임라인의 절대적인 끝은 Time 클래스를 통해서만 판별 가능
            if (Delay > 0f && isWaiting)
            {
                // The countdown is multiplied by timeScale. The field is then checked directly, so
                // overshooting below zero still ends the wait and starts playback.
                Delay -= Time.deltaTime * timeScale;

                if (delay <= 0)
                {
                    isWaiting = false;
                    Play();
                }

                return;
            }
            

            if (IsPlaying)
            {
                // Time.deltaTime is added as is and compared with duration, which already has
                // timeScale divided out, so a 10 s asset at scale 2 completes after 5 s of game
                // time.
                passedTime += Time.deltaTime;

                if (passedTime >= duration)
                {
                    isComplete = true;

                    // Pending ActionPool actions get this frame's deltaTime, and the called list
                    // is cleared before onComplete runs.
                    foreach (Action<float> action in ActionPool.GetNotCalledActions())
                    {
                        action.Invoke(Time.deltaTime);
                    }

                    ActionPool.ClearCalledActionList();

                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }
            }
        }

        /// <summary>
        /// 트랙에 바인딩 된 게임 오브젝트를 모두 null로 초기화 합니다.
        /// </summary>
        public void ResetGenericBindings()
        {
            // Each non-section track is unbound by passing null; the cached track list keeps the
            // count stable.
            for(int i = 0; i < GetTracks().Count; i++)
            {
                SetGenericBinding(i, null);
            }
        }

        /// <summary>
        /// 트랙 번호로 특정 트랙의 바인딩 된 게임 오브젝트를 설정합니다.
        /// </summary>
        public void SetGenericBinding(int trackNumber, GameObject targetObject)
        {
            var tracks = GetTracks();
            if (trackNumber < 0 || tracks.Count <= trackNumber)
            {
                Debug.LogError("트랙 인덱스가 유효하지 않습니다");
                return;
            }

            // The bound object is given an Animator through GetOrAddComponent. A null target skips
            // this and just clears the binding.
            if (targetObject != null)
            {
                targetObject.GetOrAddComponent<Animator>();
            }

            director.SetGenericBinding(tracks[trackNumber].sourceObject, targetObject);
            // Flags the object cache for a rebuild on the next GetObjects call.
            RefreshCachedObjectsLater = true;
        }

        /// <summary>
        /// 트랙 이름으로 특정 트랙의 바인딩 된 게임 오브젝트를 설정합니다.
        /// </summary>
        public void SetGenericBinding(string trackName, GameObject targetObject)
        {
            var tracks = GetTracks();
            foreach (var track in tracks)
            {
                // Only the first output whose streamName matches is rebound; a name with no match
                // falls through to the error log.
                if (track.streamName == trackName)
                {
                    if (targetObject != null)
                    {
                        targetObject.GetOrAddComponent<Animator>();
                    }
                    
                    director.SetGenericBinding(track.sourceObject, targetObject);
                    RefreshCachedObjectsLater = true;
                    return;
                }
            }
            
            Debug.LogError("트랙 이름이 유효하지 않습니다");
        }
        
        /// <summary>
        /// 바인딩 된 게임 오브젝트를 바꾼다. 원래 게임 오브젝트는 Destroy 됩니다. 
        /// </summary>
        public void ReplaceGenericBinding(string oldName, string newName)
        {
            
            //와이어 프레임 할당을 위해 바뀔 캐릭터 오브젝트를 SetActive true로 해 줍니다. 
            var replacementTransform = director.transform.FindChildByName(newName);

            // When no such child exists, nothing is rebound or destroyed.
            if (replacementTransform == null)
            {
                Debug.LogWarning($"{newName}가 Timeline의 오브젝트 밑에 없습니다. 기존 상태를 유지합니다.");
                return;
            }
            
            var replacementGameObject = replacementTransform.gameObject;
            replacementGameObject.SetActive(true);
            replacementGameObject.GetOrAddComponent<Animator>();
            
            var tracks = GetTracks();
            var objects = GetObjects();
            
            for (int i = 0; i < tracks.Count; i++)
            {
                //트랙에 할당된 캐릭터의 이름을 비교해서, 해당 트랙에 할당된 캐릭터를 바꿉니다.
                var boundObject = director.GetGenericBinding(tracks[i].sourceObject) as GameObject;
                // Every track whose bound object is named oldName moves to the replacement and
                // that object is destroyed, so several tracks sharing it all switch.
                if (boundObject != null && boundObject.name == oldName)
                {
                    director.SetGenericBinding(tracks[i].sourceObject, replacementGameObject);
                    // Destroy takes effect at the end of the frame, so bound objects stay usable for
                    // the rest of this loop.
                    Destroy(boundObject);
                }
            }

            RefreshCachedObjectsLater = true;
        }

        /// <summary>
        /// Timeline Track들 중 시작과 끝에 GameObject를 (비)활성화 시키는 Track이 있다.
        /// 해당 GameObject를 관리하는 타임라인 오브젝트를 목록에 추가시키는 메소드.
        /// </summary>
        public void AddTimelineObject(TimelineScriptObject obj)
        {
            // Registered objects are toggled by SetActiveTimelineObject and SetActivePauseTrack,
            // and the list is cleared in OnDestroy.
            timelineScriptObjects.Add(obj);
        }

        /// <summary>
        /// 타임라인 오브젝트들 전체 활성화/비활성화 시키는 메소드
        /// </summary>
        public void SetActiveTimelineObject(bool active)
        {
            foreach (var script in timelineScriptObjects)
            {
                script.Active = active;
            }
        }

        /// <summary>
        /// Pause 전용 오브젝트 활성화/비활성화 시키는 메소드
        /// </summary>
        public void SetActivePauseTrack(bool active)
        {
            foreach (var script in timelineScriptObjects)
            {
                // The type comparison is exact, so subclasses of PauseBehaviour are not toggled.
                if (script.GetType() == typeof(PauseBehaviour))
                {
                    script.Active = active;
                }
            }
        }
    }
    
}
