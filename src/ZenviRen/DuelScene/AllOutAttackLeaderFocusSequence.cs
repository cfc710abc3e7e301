/*
 * Runs one leader focus presentation. It looks up the leader's data and card presentation data and
 * builds a hidden AllOutAttackLeaderFocusCut scaled by the leader's BattleLineLeaderScale timing.
 * On PlayAndDestroySelf it spawns the leader's effect prefabs, shows the cut and plays its
 * timeline. When the timeline triggers ShowSpeechBubble, a leader with a speech pauses the
 * timeline for speechDuration while a voice plays, a speech bubble is dispatched and the image
 * scales up; then the bubble is closed and the timeline resumes. Effects can fade out after a
 * configured delay, and when the timeline completes the anchor is rolled back and the effects and
 * the cut are destroyed.
 */
using ZenviRen.CommonTools;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using IxmeZa;
using Melvezo;
using System.Collections.Generic;
using UiParticles;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class AllOutAttackLeaderFocusSequence
    {
        private Transform spawnLayer;
        private string leaderName;
        private bool isMyLeaders;
        private AllOutAttackLeaderSpeech leaderSpeech;
        /// <summary>
        /// How long the timeline stays paused for the speech; also the length of the bubble and
        /// image tweens, and part of the fade delay.
        /// </summary>
        private float speechDuration;
        private float durationPerLetter;

        private LeaderData leaderData;
        private LeaderPresentationData leaderPresentationData;
        private AllOutAttackSequenceDataGetter sequenceDataGetter = new AllOutAttackSequenceDataGetter();

        private AllOutAttackLeaderFocusCut leaderFocusCut;

        public AllOutAttackLeaderFocusSequence(Transform spawnLayer, bool isMyLeaders, AllOutAttackLeaderFocusParameter parameter)
        {
            this.spawnLayer = spawnLayer;
            this.isMyLeaders = isMyLeaders;
            this.leaderName = parameter.LeaderName;
            this.durationPerLetter = parameter.DurationPerLetter;
            this.leaderSpeech = parameter.LeaderSpeech;
            this.speechDuration = parameter.SpeechDuration;
            
            this.Initialize();
            // Built hidden so nothing shows until PlayAndDestroySelf.
            this.leaderFocusCut.Hide();
        }

        public void PlayAndDestroySelf()
        {
            // Spawning fills the effect list that ClearAfterPresentation later destroys.
            this.SpawnLeaderEffectsAndStoreInEffectGameObjectList();
            this.leaderFocusCut.Show();
            this.PlayTimeline();
        }

        void Initialize()
        {
            this.LoadData();
            this.leaderFocusCut = new AllOutAttackLeaderFocusCut(this.spawnLayer, this.leaderName, this.isMyLeaders, this.CustomScale());
        }

        void LoadData()
        {
            // Both lookups feed later null checks: missing leaderData skips the effects, and
            // missing presentation data skips them too and falls back to scale 1.
            this.leaderData = LeaderDataRepository.Find(this.leaderName);

            CardPresentationData allData = CardDataRepository.GetCardPresentationData(leaderName);
            this.leaderPresentationData = allData.LeaderPresentationData;
        }

        private float CustomScale()
        {
            // Without presentation data the scale is 1; otherwise the BattleLineLeaderScale timing
            // is read with 1 as its fallback.
            if (this.leaderPresentationData == null)
                return 1f;
            return this.leaderPresentationData.TryGetEffectTiming("BattleLineLeaderScale", 1f);
        }

        void PlayTimeline()
        {
            // The handler is registered before Play so it is in the pool when the timeline calls
            // ShowSpeechBubble; the duration the timeline passes in is ignored.
            this.leaderFocusCut.AllOutStartPresentationTimeline.ActionPool["ShowSpeechBubble"] = (float duration) =>
            {
                this.PlayLeaderSpeech();
            };

            this.leaderFocusCut.PlayTimeline();
            // On completion the anchor is restored, then all effects and the cut are destroyed.
            this.leaderFocusCut.AllOutStartPresentationTimeline.AddOnComplete(() =>
            {
                this.ClearAfterPresentation();
            });
        }

        private void PlayLeaderSpeech()
        {
            // With no speech the timeline is never paused and simply runs on.
            if (leaderSpeech.HasSpeech() == false) return;
            
            // Start, wait speechDuration, end: the timeline stays paused for that interval between
            // StartSpeech and EndSpeech.
            DOTween.Sequence()
                .AppendCallbackFix(() => StartSpeech())
                .AppendIntervalFix(this.speechDuration)
                .AppendCallbackFix(() => EndSpeech());
        }

        private void StartSpeech()
        {
            this.leaderFocusCut.PlayPopupTween(this.speechDuration);
            this.leaderFocusCut.PauseTimeline();
            this.PlayVoice();
            this.PopupSpeechBubble();
        }

        private void EndSpeech()
        {
            new AllOutAttackCloseSpeechBubbleMessage().Dispatch();
            this.leaderFocusCut.ResumeTimeline();
        }

        private void PlayVoice()
        {
            // Any negative sound index means no voice is played.
            if (this.leaderSpeech.SoundIndex <= -1) return;
            VoiceHelper.PlayVoice(this.leaderName, this.leaderSpeech.VoiceType, this.leaderSpeech.SoundIndex);
        }

        private void PopupSpeechBubble()
        {
            // One leader name listed here gets a fixed bubble position; every other leader gets a
            // bubble placed automatically from the face position.
            switch (this.leaderName)
            {
                case "SpiderManPeterParker":
                    this.PopupSpeechBubbleOn(new Vector3(50, 260, 0));
                    break;

                default:
                    this.PopupAutoPositioningSpeechBubble();
                    break;
            }
        }
        
        void PopupSpeechBubbleOn(Vector2 speechBubblePosition)
        {
            // The bubble's tail ends at the leader's face, given in world space.
            var facePositionObject = new FacePositionOfRectTransform(this.leaderFocusCut.LeaderImageComponent.rectTransform, this.leaderName);
            new AllOutAttackShowSpeechBubbleMessage()
            {
                SpeechBubblePosition = speechBubblePosition,
                SpeechBubbleScale = this.SpeechBubbleScale(),
                TailEndPointInWorldSpace = facePositionObject.FacePositionInWorldSpace,
                Description = new AllOutAttackShowSpeechBubbleDescription()
                {
                    SpeakerName = leaderName,
                    UseAutomaticSpeechBubbleType = true,
                    SpeechContents = leaderSpeech.SpeechContents,
                    DurationPerLetter = this.durationPerLetter
                },
                ExtraAction = this.ScalingSpeechBubbleAction()
            }.Dispatch();
        }

        void PopupAutoPositioningSpeechBubble()
        {
            var facePositionObject = new FacePositionOfRectTransform(this.leaderFocusCut.LeaderImageComponent.rectTransform, this.leaderName);
            // Here the speaker point is the face in scaled screen space, and the bubble is offset
            // from it by SpeechBubbleOffset.
            new AllOutAttackShowScreenSpaceAutoPositioningSpeechBubbleMessage()
            {
                SpeakerPositionInScreenSpace = facePositionObject.FacePositionInScaledScreenSpace,
                SpeechBubbleScale = this.SpeechBubbleScale(),
                SpeechBubbleOffset = this.SpeechBubbleOffset(),
                Description = new AllOutAttackShowSpeechBubbleDescription()
                {
                    SpeakerName = leaderName,
                    UseAutomaticSpeechBubbleType = true,
                    SpeechContents = leaderSpeech.SpeechContents,
                    DurationPerLetter = this.durationPerLetter
                },
                ExtraAction = this.ScalingSpeechBubbleAction()
            }.Dispatch();
        }

        /// <summary>
        /// Returns a callback that, over speechDuration, drifts the given rect outward and enlarges
        /// it.
        /// </summary>
        System.Action<RectTransform> ScalingSpeechBubbleAction()
        {
            return rectTr =>
            {
                // The direction is that of the rect's local position from its parent's origin: a
                // rect at (300, 400) moves by (6, 8), while one at the origin stays put because
                // its normalised vector is zero.
                var normalVector = rectTr.localPosition.normalized;

                var scale = 1.1f;
                var amount = 10f;
                var speechBubbleExtraMoveFactor = normalVector * amount;

                rectTr.DOLocalMove(rectTr.localPosition + speechBubbleExtraMoveFactor, this.speechDuration)
                    .SetEase(Ease.OutQuad);
                
                // Scales to 1.1 times SpeechBubbleScale, so the default 1.5 grows to 1.65.
                rectTr.DOScale(this.SpeechBubbleScale() * scale, speechDuration)
                    .SetEase(Ease.OutQuad);
            };
        }

        void ClearAfterPresentation()
        {
            this.leaderFocusCut.Rollback();
            this.DestroySelf();
        }

        private Vector2 SpeechBubbleScale()
        {
            // Reads a per-side extra key, falling back to 1.5 on both axes.
            float scale = sequenceDataGetter.GetExtraKey(AllOutAttackExtraKeyType.LeaderFocusSpeechBubbleScale, isMyLeaders)
                    .GetFloat(1.5f);

            return new Vector2(scale, scale);
        }

        private Vector2 SpeechBubbleOffset()
        {
            // Each axis falls back to 100 independently.
            float x = sequenceDataGetter.GetExtraKey(AllOutAttackExtraKeyType.LeaderFocusSpeechBubbleOffsetX, isMyLeaders)
                .GetFloat(100f);

            float y = sequenceDataGetter.GetExtraKey(AllOutAttackExtraKeyType.LeaderFocusSpeechBubbleOffsetY, isMyLeaders)
                .GetFloat(100f);
            
            return new Vector2(x, y);
        }

        void DestroySelf()
        {
            // The list is null if effects were never spawned, and then only the cut is destroyed.
            if (effectGameObjects != null)
            {
                foreach (GameObject go in effectGameObjects)
                {
                    // Timeline effects carry a PlayableDirectorHelper and are removed through
                    // DirectorTool; anything else goes through EffectTool.
                    PlayableDirectorHelper director = go.GetComponent<PlayableDirectorHelper>();
                    bool isDirector = (director != null);
                    if (isDirector)
                    {
                        DirectorTool.Destroy(director.gameObject);
                    }
                    else
                    {
                        EffectTool.Destroy(go);
                    }
                }
            }
            this.leaderFocusCut.DestroySelf();
        }

        void SpawnLeaderEffectsAndStoreInEffectGameObjectList()
        {
            // The list is created before the early return so later loops see an empty list rather
            // than null.
            effectGameObjects = new List<GameObject>();
            // Effects appear only for a leader found in the repository whose skill is usable and
            // whose card has leader presentation data.
            if (this.leaderData == null || this.leaderData.LeaderSkillUsable == false || this.leaderPresentationData == null)
                return;

            this.SpawnEffectPrefabs();
            this.ResetMaterialsForBattlelineFade();
        }

        private List<TriggerPrefab> EffectTriggerPrefabs()
        {
            List<TriggerPrefab> list = new List<TriggerPrefab>();
            // Only the keys LeaderGetEffect0 to LeaderGetEffect2 are checked and missing ones are
            // skipped, so the list holds zero to three prefabs.
            for (int i = 0; i < 3; i++)
            {
                string key = "LeaderGetEffect" + i;
                if (this.leaderPresentationData.EffectPrefab.ContainsKey(key))
                {
                    list.Add(this.leaderPresentationData.EffectPrefab[key]);
                }
            }

            return list;
        }

        private void SpawnEffectPrefabs()
        {
            List<TriggerPrefab> list = this.EffectTriggerPrefabs();
            for (int i = 0; i < list.Count; i++)
            {
                // Timing keys follow list position, not the effect key: if only LeaderGetEffect1
                // exists, it is list item 0 and takes the BattleLineEffect0 delay.
                float delayBeforeSpawn = this.leaderPresentationData.TryGetEffectTiming("BattleLineEffect" + i);
                this.SpawnAndAddToEffectGameObjectList(list[i], delayBeforeSpawn);
            }
        }

        private void SpawnAndAddToEffectGameObjectList(TriggerPrefab data, float delayBeforeSpawn)
        {
            GameObject go = null;
            // Particle and timeline effects spawn through different tools, under the transform
            // chosen by EffectSpawnTarget.
            switch (data.EffectType)
            {
                case EffectType.ParticleSystem:
                    go = EffectTool.PlayOnceDelayed(data.Prefab, delayBeforeSpawn, this.EffectSpawnTarget(data));
                    break;
                case EffectType.Timeline:
                    PlayableDirectorHelper helper = DirectorTool.PlayOnceDelayed(data.Prefab, this.EffectSpawnTarget(data), delayBeforeSpawn);
                    go = helper.gameObject;
                    break;
            }

            // Opacity is set back to 1 on every particle in the new effect before it is tracked.
            this.RestoreMaterialOpacity(go);
            this.effectGameObjects.Add(go);
        }

        Transform EffectSpawnTarget(TriggerPrefab data)
        {
            switch (data.EffectLocation)
            {
                case EffectPosition.BattlelineLeaderImage:
                    return this.leaderFocusCut.LeaderImagePivot;
                case EffectPosition.BattlelineLeaderAnchor:
                    return this.leaderFocusCut.LeaderAnchorPivot;
                case EffectPosition.BattlelineLeaderRearEffect:
                    return this.leaderFocusCut.RearEffectLayer;
            }

            // Any location not listed here falls back to the cut's container.
            return this.leaderFocusCut.Transform;
        }

        /// <summary>
        /// ('ㅅ') FadeOut On Complete 버그를 대체하기 위함. 
        /// </summary>
        private void ResetMaterialsForBattlelineFade()
        {
            // The fade only runs when the leader has a BattleLineFade timing.
            if(this.leaderPresentationData.EffectTiming.ContainsKey("BattleLineFade"))
            {
                // The delay includes speechDuration: with a speech of 2 and a BattleLineFade of
                // 1.5, the fade starts 3.5 after spawning and, at the default 0.8 duration,
                // reaches 0 at 4.3.
                float delayBeforeSpawn = this.speechDuration + this.leaderPresentationData.TryGetEffectTiming("BattleLineFade");
                float fadeDuration = this.leaderPresentationData.TryGetEffectTiming("BattleLineFadeDuration", 0.8f);
                DOVirtualEx.DelayedCallFix(delayBeforeSpawn, () =>
                {
                    foreach(var go in this.effectGameObjects)
                    {
                        ParticleSystem[] particles = go.transform.GetComponentsInChildren<ParticleSystem>();
                        foreach(ParticleSystem particle in particles)
                        {
                            // UI particles fade through a SetPropertyGraphic, added if absent;
                            // other particles fade through a property block on their renderer.
                            if (particle.transform.GetComponent<UiParticles.UiParticles>() != null)
                            {
                                SetPropertyGraphic modifier = particle.transform.GetOrAddComponent<SetPropertyGraphic>();
                                DOTweenEx.ToFloat(1f, 0f, fadeDuration, delegate (float f)
                                {
                                    modifier.SetFloat("_MainTex_OP", f);
                                }).OnComplete(delegate
                                {
                                    // Each fade ends by setting _MainTex_OP back to 1, leaving the
                                    // effect at full opacity afterwards.
                                    modifier.SetFloat("_MainTex_OP", 1f);
                                });
                            }
                            else
                            {
                                ParticleSystemRenderer renderer = particle.GetComponent<ParticleSystemRenderer>();
                                // One block per particle, reused on every tween step and in the
                                // completion callback.
                                MaterialPropertyBlock materialBlock = new MaterialPropertyBlock();
                                if (renderer != null)
                                {
                                    DOTweenEx.ToFloat(1f, 0f, fadeDuration, delegate (float f)
                                    {
                                        materialBlock.SetFloat("_MainTex_OP", f);
                                        renderer.SetPropertyBlock(materialBlock);
                                    }).OnComplete(delegate
                                    {
                                        materialBlock.SetFloat("_MainTex_OP", 1f);
                                        renderer.SetPropertyBlock(materialBlock);
                                    });
                                }
                            }
                        }
                    }
                });
            }
        }

        void RestoreMaterialOpacity(GameObject go)
        {
            // Covers every ParticleSystem in the effect's hierarchy, using the same two routes as
            // the fade.
            ParticleSystem[] particles = go.transform.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem particle in particles)
            {
                if (particle.transform.GetComponent<UiParticles.UiParticles>() != null)
                {
                    SetPropertyGraphic modifier = particle.transform.GetOrAddComponent<SetPropertyGraphic>();
                    modifier.SetFloat("_MainTex_OP", 1);
                }
                else
                {
                    ParticleSystemRenderer renderer = particle.GetComponent<ParticleSystemRenderer>();
                    MaterialPropertyBlock materialBlock = new MaterialPropertyBlock();
                    if (renderer != null)
                    {
                        materialBlock.SetFloat("_MainTex_OP", 1f);
                        renderer.SetPropertyBlock(materialBlock);
                    }
                }
            }
        }
    }
}
