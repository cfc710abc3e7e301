/*
 * Runs the on-screen side of a cutscene dialogue. It shows a grayscale copy of the battlefield
 * background, a full-screen fade image, up to four character boxes, speech bubbles kept by key,
 * narration boxes kept by location, cut-ins, effects, timelines, sounds and text. Many public
 * methods call CutsceneController.Lock with a method-specific key. They then schedule the matching
 * Free through a delayed DOVirtualEx sequence or a tween's OnComplete, and register that tween
 * with EasyAddToTweenKeeper, so the cutscene waits until the visual step finishes. A subclass must
 * call Initialize first, because the dim, fade and camera-timeline methods use the objects it
 * creates. The characterBoxes slots and boxIndexMap are shared by all box methods and must agree
 * on which name owns which slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using BattlefieldBackground = ZenviRen.DuelScene.BattlefieldBackground;
using Melvezo;
using IxmeZa;
using ZenviRen.CommonTools;
using ZenviRen.Cutscene.Take;
using static ZenviRen.Cutscene.Take.Show;

namespace ZenviRen.Cutscene
{
    public abstract partial class DialogueBase : MonoBehaviour
    {
        /// <summary>
        /// Copied from the setting in SetupDialogue; nothing else in this class writes it.
        /// </summary>
        public bool FadeOutWhenSkipped { get; protected set; }

        // instances
        protected GameObject dimmedBackgroundImage;
        /// <summary>
        /// Full-screen image created transparent in Initialize. FadeOut, FadeOutOnSkip and FadeIn
        /// may move it between this object and the controller's persistent layer.
        /// </summary>
        Image fadeImage;
        /// <summary>
        /// Created under the scene root rather than under this object and placed at world (2000,
        /// 2000). Camera-driven effects and timelines spawn here, and their cameras render onto a
        /// TimelineScreen image instead. Because it is not a child, OnDestroy must destroy it
        /// explicitly.
        /// </summary>
        GameObject timelineWithCameraRoot;

        // prefabs
        CutIn cutInPrefab;
        SpeechBubble speechBubblePrefab;
        NarrationBox narrationBoxPrefab;
        CharacterBox characterBoxPrefab;

        /// <summary>
        /// Size of characterBoxes and the bound of the slot loops in ShowBox and HideBox. RemoveBox
        /// moves slot 2 into 0 and slot 3 into 1, so it relies on there being at least four slots.
        /// </summary>
        static int NUM_CHARACTER_BOXES = 4;

        static int NUM_NARRATION_BOXES = 3;

        /// <summary>
        /// Holds only the latest cut-in. A second ShowCutIn replaces the reference, and HideCutIn
        /// acts on that one.
        /// </summary>
        CutIn cutIn;

        /// <summary>
        /// Keyed by the key given to OpenSpeechBubble, not by the resolved leader name.
        /// CloseSpeechBubble stores null instead of removing the entry, so a key can map to null.
        /// </summary>
        Dictionary<string, SpeechBubble> bubbles = new Dictionary<string, SpeechBubble>();

        /// <summary>
        /// A null slot is free. The index also selects the box's layout template through
        /// GetBoxTemplate.
        /// </summary>
        public CharacterBox[] characterBoxes = new CharacterBox[NUM_CHARACTER_BOXES];

        /// <summary>
        /// Value중에 NULL이 있을 수 있으므로 ContainsKey() 메서드를 이용해서 값을 체크하는 것이 안전합니다.
        /// </summary>
        public Dictionary<NarrationLocation, NarrationBox> narrationBoxes = new Dictionary<NarrationLocation, NarrationBox>();

        /// <summary>
        /// Key = 캐릭터 이름, Value = characterBoxes[]의 인덱스
        /// </summary>
        public Dictionary<string, int> boxIndexMap = new Dictionary<string, int>();

        /// <summary>
        /// Starts at the enum's default value. ShowBox writes it into every template it initializes
        /// new boxes with.
        /// </summary>
        CharacterBoxBackgroundType defaultCharacterBoxBackgroundType;

        /// <summary>
        /// Registers with GameSystem on creation. OnDestroy undoes this.
        /// </summary>
        void Awake()
        {
            GameSystem.RegisterObject(this);
        }

        void OnDestroy()
        {
            // Unregistering is skipped when GameSystem is no longer initialized, for example when
            // it has been torn down before this object.
            if (GameSystem.IsInitialized)
            {
                GameSystem.UnregisterObject(this);
            }
            // The timeline root is parented to transform.root, not to this object, so destroying
            // this object would leave it behind without this step.
            if (timelineWithCameraRoot != null)
            {
                Destroy(timelineWithCameraRoot.gameObject);
            }
            timelineWithCameraRoot = null;
        }

        /// <summary>
        /// Builds, in this order: the dim background stretched over the parent, this object's own
        /// stretched rect, the transparent Fade image, and the off-screen timeline root. The order
        /// decides sibling order, so the fade draws above the background.
        /// </summary>
        protected void Initialize()
        {
            dimmedBackgroundImage = gameObject.AddChild("Background");
            RectTransform rectTransform1 = dimmedBackgroundImage.GetOrAddComponent<RectTransform>();
            rectTransform1.localPosition = Vector3.zero;
            rectTransform1.localRotation = Quaternion.identity;
            rectTransform1.localScale = Vector3.one;
            rectTransform1.anchorMin = Vector2.zero;
            rectTransform1.anchorMax = Vector2.one;
            rectTransform1.offsetMin = Vector2.zero;
            rectTransform1.offsetMax = Vector2.zero;
            // With notch support on, the background grows outward by the margins times
            // MarginRatio. For example, MarginTop 30 with ratio 0.5 gives offsetMax.y = 15,
            // raising the top edge by 15 units past the parent.
            if (ZenviRen.UI.NotchSupport.Enabled)
            {
                var notchSupport = gameObject.transform.GetComponentInParent<ZenviRen.UI.NotchSupport>();
                if (notchSupport != null)
                {
                    rectTransform1.offsetMin = -new Vector2(notchSupport.MarginRight, notchSupport.MarginBottom) * notchSupport.MarginRatio;
                    rectTransform1.offsetMax = new Vector2(notchSupport.MarginLeft, notchSupport.MarginTop) * notchSupport.MarginRatio;
                }
            }
            // The RawImage receives the battlefield texture in ShowDim. The UIEffect grayscale
            // ramp recolors it, mapping dark values to the first parsed color and light values to
            // the second, with alpha held at 1 across the ramp.
            dimmedBackgroundImage.AddComponent<RawImage>();
            var effect = dimmedBackgroundImage.AddComponent<UIEffect>();
            effect.BlendMode = EvtaRel.Data.BlendMode.Default;
            effect.UseGrayscale = true;
            effect.GrayscaleRamp = new Gradient();
            var colorKeys = new GradientColorKey[2];
            ColorUtility.TryParseHtmlString("#0C1018", out colorKeys[0].color);
            colorKeys[0].time = 0;
            ColorUtility.TryParseHtmlString("#2A5B6B", out colorKeys[1].color);
            colorKeys[1].time = 1;
            var alphaKeys = new GradientAlphaKey[2];
            alphaKeys[0].alpha = 1;
            alphaKeys[0].time = 0;
            alphaKeys[1].alpha = 1;
            alphaKeys[1].time = 1;
            effect.GrayscaleRamp.SetKeys(colorKeys, alphaKeys);

            // Stretches this dialogue's own rect to fill its parent, so every child anchored to it
            // covers the screen area.
            var rectTransform2 = gameObject.GetOrAddComponent<RectTransform>();
            rectTransform2.localPosition = Vector3.zero;
            rectTransform2.localRotation = Quaternion.identity;
            rectTransform2.localScale = Vector3.one;
            rectTransform2.anchorMin = Vector2.zero;
            rectTransform2.anchorMax = Vector2.one;
            rectTransform2.offsetMin = Vector2.zero;
            rectTransform2.offsetMax = Vector2.zero;

            // Starts at alpha 0 with raycastTarget off, so the invisible overlay does not block
            // input. It is parented after the background, so it draws above it until later
            // children are added.
            GameObject fadeObject = new GameObject("Fade");
            fadeImage = fadeObject.GetOrAddComponent<Image>();
            fadeImage.color = new Color(0, 0, 0, 0);
            fadeImage.raycastTarget = false;
            fadeImage.rectTransform.SetParent(transform);
            fadeImage.rectTransform.localPosition = Vector3.zero;
            fadeImage.rectTransform.localRotation = Quaternion.identity;
            fadeImage.rectTransform.localScale = Vector3.one;
            fadeImage.rectTransform.anchorMax = new Vector2(1, 1);
            fadeImage.rectTransform.anchorMin = new Vector2(0, 0);
            fadeImage.rectTransform.pivot = new Vector2(0.5f, 0.5f);

            // Placing the root at (2000, 2000) keeps spawned effect and timeline objects away from
            // the normal view. Their content is shown only through a TimelineScreen RawImage.
            timelineWithCameraRoot = new GameObject();
            timelineWithCameraRoot.name = "RootForTimelineWithCamera";
            timelineWithCameraRoot.transform.SetParent(transform.root);
            timelineWithCameraRoot.transform.position = new Vector3(2000, 2000);
        }

        /// <summary>
        /// Each child of the named template group must carry CharacterBoxTemplate and be named
        /// exactly as a CharacterBoxType member. Enum.Parse throws on any other name, and
        /// Dictionary.Add throws if two children parse to the same type. A fresh dictionary is
        /// built on every call.
        /// </summary>
        protected Dictionary<CharacterBoxType, CharacterBoxTemplateData> LoadTemplates(string templateName)
        {
            var dictionary = new Dictionary<CharacterBoxType, CharacterBoxTemplateData>();
            var rootTemplate = BundleResources.Load<GameObject>("Prefabs/Cutscene/CharacterBox Templates");
            var templateRoot = rootTemplate.FindChildByName(templateName);
            for (int i = 0; i < templateRoot.transform.childCount; i++)
            {
                var child = templateRoot.transform.GetChild(i);
                var component = child.GetComponent<CharacterBoxTemplate>();
                var type = (CharacterBoxType)Enum.Parse(typeof(CharacterBoxType), component.name);
                dictionary.Add(type, new CharacterBoxTemplateData(component));
            }
            return dictionary;
        }
        /// <summary>
        /// Only FadeOutWhenSkipped is taken from the setting.
        /// </summary>
        public void SetupDialogue(DialogueSetting setting)
        {
            FadeOutWhenSkipped = setting.FadeOutWhenSkipped;
        }
        /// <summary>
        /// Copies the battlefield background's current texture into the dim image, resets its alpha
        /// to 0, then fades it to 1 over ShowDimDuration. The lock is released in OnComplete, so
        /// the cutscene waits for the whole fade.
        /// </summary>
        public void ShowDim()
        {
            float duration = ZenviRen.Data.DB.CutsceneDataRepository.PresentationData.ShowDimDuration; ;

            CutsceneController.Lock("DialogueBase.ShowDim");

            var duelSceneMainModule = GameSystem.FindModule<DuelScene.DuelSceneMainModule>();
            BattlefieldBackground battlefieldBackground = duelSceneMainModule.Background;
            var originRawImage = battlefieldBackground.GetComponent<RawImage>();
            var currentRawImage = dimmedBackgroundImage.GetComponent<RawImage>();
            currentRawImage.texture = originRawImage.texture;
            Color color = currentRawImage.color;
            color.a = 0;
            currentRawImage.color = color;
            var dim = currentRawImage.DOFade(1f, duration).OnComplete(() =>
            {
                CutsceneController.Free("DialogueBase.ShowDim");
            });

            CutsceneController.EasyAddToTweenKeeper(dim);
        }

        /// <summary>
        /// Alpha is forced to 1 before fading to 0, so the fade always runs over the full
        /// HideDimDuration even if ShowDim's fade had not finished. This method assumes Initialize
        /// has created the dim image.
        /// </summary>
        public void HideDim()
        {
            float duration = ZenviRen.Data.DB.CutsceneDataRepository.PresentationData.HideDimDuration;

            CutsceneController.Lock("DialogueBase.HideDim");

            var currentRawImage = dimmedBackgroundImage.GetComponent<RawImage>();
            Color color = currentRawImage.color;
            color.a = 1;
            currentRawImage.color = color;

            var dim = currentRawImage.DOFade(0, duration).OnComplete(() =>
            {
                CutsceneController.Free("DialogueBase.HideDim");
            });
            CutsceneController.EasyAddToTweenKeeper(dim);
        }

        /// <summary>
        /// Creates a new cut-in instance under this object on every call and plays its appearance.
        /// No lock is taken, so the cutscene does not wait.
        /// </summary>
        public void ShowCutIn(string imagePath, float scale)
        {
            if (cutInPrefab == null)
            {
                cutInPrefab = BundleResources.Load<CutIn>("Prefabs/Cutscene/Cut In");
            }
            cutIn = Instantiate(cutInPrefab, transform);
            cutIn.Initialize(imagePath, scale);
            cutIn.PlayAppearance();
        }

        /// <summary>
        /// Requires an earlier ShowCutIn; with cutIn still null this throws a
        /// NullReferenceException.
        /// </summary>
        public void HideCutIn()
        {
            cutIn.PlayDisappearance();
        }

        /// <summary>
        /// Two independent delayed calls are made. One spawns the effect after delay; the other
        /// frees the lock after effectCompleteTime. With waitDuringPlay false the lock frees at
        /// once while the effect still spawns later. Example: effect duration 1.5 and delay 0.5
        /// frees the lock at 2.0 seconds.
        /// </summary>
        public void PlayEffect(string effectPath, bool waitDuringPlay, float delay, bool isTransition)
        {
            CutsceneController.Lock("DialogueBase.PlayEffect");

            float effectCompleteTime = waitDuringPlay == false ? 0f :
                EffectTool.GetDuration(effectPath) + delay;

            Sequence effectSequence = DOVirtualEx.DelayedCallFix(delay, () =>
            {
                // With isTransition the effect is parented under the controller's persistent layer
                // instead of under this dialogue.
                EffectTool.PlayOnce(effectPath, isTransition == false ?
                    transform : CutsceneController.GetPersistentLayer().transform, true);
            });
            Sequence seq = DOVirtualEx.DelayedCallFix(effectCompleteTime, () =>
            {
                CutsceneController.Free("DialogueBase.PlayEffect");
            });

            CutsceneController.EasyAddToTweenKeeper(effectSequence);
            CutsceneController.EasyAddToTweenKeeper(seq);
        }

        /// <summary>
        /// Same timing as PlayEffect. The effect spawns under the off-screen root, and its child
        /// Camera renders into a new TimelineScreen sized to the root canvas. The effect prefab
        /// must contain a Camera, otherwise GetOrAddComponent is called on null.
        /// </summary>
        public void PlayEffectWithCamera(string effectPath, bool waitDuringPlay, float delay)
        {
            CutsceneController.Lock("DialogueBase.PlayEffectWithCamera");

            float effectCompleteTime = waitDuringPlay == false ? 0f :
                EffectTool.GetDuration(effectPath) + delay;

            Sequence effectSequence = DOVirtualEx.DelayedCallFix(delay, () =>
            {
                // Zeroing the position puts the effect at the off-screen root's origin. UI effects
                // use anchoredPosition3D and others use localPosition.
                GameObject effect = EffectTool.PlayOnce(effectPath, timelineWithCameraRoot.transform, false);
                var rect = effect.GetComponent<RectTransform>();
                if (rect != null)
                {
                    rect.anchoredPosition3D = Vector3.zero;
                }
                else
                {
                    effect.transform.localPosition = Vector3.zero;
                }
                Camera camera = effect.GetComponentInChildren<Camera>();
                var screen = CreateScreen();
                RawImage image = screen.GetComponent<RawImage>();
                Canvas canvas_ = screen.GetComponentInParent<Canvas>();
                var canvas = canvas_.rootCanvas;
                screen.sizeDelta = canvas.GetSize();
                var renderTargetCamera = camera.GetOrAddComponent<CameraPostEffect.RenderTargetCamera>();
                renderTargetCamera.SetTarget(image);
            });

            Sequence seq = DOVirtualEx.DelayedCallFix(effectCompleteTime, () =>
            {
                CutsceneController.Free("DialogueBase.PlayEffectWithCamera");
            });

            CutsceneController.EasyAddToTweenKeeper(effectSequence);
            CutsceneController.EasyAddToTweenKeeper(seq);
        }

        /// <summary>
        /// Does nothing when the speaker has no box. The lock is taken only for a positive
        /// waitingTime and is held for waitingTime + delay, for example 1.0 + 0.5 = 1.5 seconds.
        /// The box is looked up now, so the delayed effect plays on that instance even if the slot
        /// changes meanwhile.
        /// </summary>
        public void PlayEffectInBox(
            string speaker,
            string effectPath,
            CharacterBox.EffectParent parent,
            Vector2 effectPosition,
            float waitingTime,
            float delay,
            bool muteSound)
        {
            if (!IsBoxExist(speaker))
            {
                return;
            }
            if (waitingTime > 0)
            {
                CutsceneController.Lock("DialogueBase.PlayEffectInBox");
                Sequence releaseSequence = DOVirtualEx.DelayedCallFix(waitingTime + delay, () =>
                {
                    CutsceneController.Free("DialogueBase.PlayEffectInBox");
                });
                CutsceneController.EasyAddToTweenKeeper(releaseSequence);
            }

            var box = GetBox(speaker);
            Sequence seq = DOVirtualEx.DelayedCallFix(delay, () =>
            {
                box.PlayEffectInsideBox(effectPath, parent, effectPosition, muteSound);
            });
            CutsceneController.EasyAddToTweenKeeper(seq);
        }

        /// <summary>
        /// The lock time comes from the caller's waitingTime, not from the timeline's length. With
        /// waitingTime 0 the cutscene goes on at once while the timeline starts after delay.
        /// </summary>
        public void PlayTimeline(string timelinePath, float waitingTime, float delay)
        {
            if (waitingTime > 0)
            {
                CutsceneController.Lock("DialogueBase.PlayTimeline");
                Sequence releaseSequence = DOVirtualEx.DelayedCallFix(waitingTime + delay, () =>
                {
                    CutsceneController.Free("DialogueBase.PlayTimeline");
                });
                CutsceneController.EasyAddToTweenKeeper(releaseSequence);
            }

            Sequence seq = DOVirtualEx.DelayedCallFix(delay, () =>
            {
                DirectorTool.PlayOnce(timelinePath, transform, null, null, true);
            });
            CutsceneController.EasyAddToTweenKeeper(seq);
        }

        /// <summary>
        /// Like PlayTimeline, but the timeline spawns under the off-screen root and its camera
        /// renders into a new TimelineScreen. When the timeline completes, both the screen and the
        /// timeline object are destroyed.
        /// </summary>
        public void PlayTimelineWithCamera(string timelinePath, float waitingTime, float delay)
        {
            if (waitingTime > 0)
            {
                CutsceneController.Lock("DialogueBase.PlayTimelineWithCamera");
                Sequence releaseSequence = DOVirtualEx.DelayedCallFix(waitingTime + delay, () =>
                {
                    CutsceneController.Free("DialogueBase.PlayTimelineWithCamera");
                });
                CutsceneController.EasyAddToTweenKeeper(releaseSequence);
            }

            Sequence seq = DOVirtualEx.DelayedCallFix(delay, () =>
           {
               // Centers the timeline on the off-screen root, using anchoredPosition3D for UI
               // timelines and localPosition otherwise.
               var timeline = DirectorTool.PlayOnce(timelinePath, timelineWithCameraRoot.transform);
               var rect = timeline.transform.GetComponent<RectTransform>();
               if (rect != null)
               {
                   rect.anchoredPosition3D = Vector3.zero;
               }
               else
               {
                   timeline.transform.localPosition = Vector3.zero;
               }
               Camera camera = timeline.GetComponentInChildren<Camera>();
               var screen = CreateScreen();
               RawImage image = screen.GetComponent<RawImage>();
               Canvas canvas_ = screen.GetComponentInParent<Canvas>();
               var canvas = canvas_.rootCanvas;
               screen.sizeDelta = canvas.GetSize();
               var renderTargetCamera = camera.GetOrAddComponent<CameraPostEffect.RenderTargetCamera>();
               renderTargetCamera.SetTarget(image);
               // Cleans up the screen and timeline when playback ends, so the next call starts
               // without them.
               timeline.AddOnComplete(() =>
               {
                   Destroy(image.gameObject);
                   Destroy(timeline.gameObject);
               });
           });
            CutsceneController.EasyAddToTweenKeeper(seq);
        }
        /// <summary>
        /// Centered anchors make sizeDelta an absolute size, which callers set to the root canvas
        /// size. SetAsLastSibling draws the screen above existing children. The name TimelineScreen
        /// is what DimTimeline and FocusTimeline search for.
        /// </summary>
        RectTransform CreateScreen()
        {
            var screen = new GameObject("TimelineScreen");
            screen.transform.SetParent(transform);
            screen.transform.SetAsLastSibling();
            var rectScreen = screen.AddComponent<RectTransform>();
            rectScreen.localPosition = Vector3.zero;
            rectScreen.localScale = Vector3.one;
            rectScreen.localRotation = Quaternion.identity;
            rectScreen.anchorMin = new Vector2(0.5f, 0.5f);
            rectScreen.anchorMax = new Vector2(0.5f, 0.5f);
            rectScreen.pivot = new Vector2(0.5f, 0.5f);
            var rawScreenImage = screen.AddComponent<RawImage>();
            rawScreenImage.material = BundleResources.Load<Material>("Materials/UI_AlphaOne");
            return rectScreen;
        }

        /// <summary>
        /// Tints the found screen to 38% gray over 0.4 seconds; FocusTimeline returns it to white.
        /// Neither takes a lock nor registers the tween, and both do nothing when no screen exists.
        /// </summary>
        public void DimTimeline()
        {
            Transform t = transform.FindChildByName("TimelineScreen");

            if (t == null)
            {
                return;
            }

            var currentRawImage = t.GetComponent<RawImage>();
            currentRawImage.DOColor(new Color(.38f, .38f, .38f), .4f);
        }

        public void FocusTimeline()
        {
            Transform t = transform.FindChildByName("TimelineScreen");

            if (t == null)
            {
                return;
            }

            var currentRawImage = t.GetComponent<RawImage>();
            currentRawImage.DOColor(new Color(1f, 1f, 1f), .4f);
        }

        /// <summary>
        /// Resumes a paused PlayableDirectorHelper found under the off-screen root. It does nothing
        /// if no helper exists or the helper is not paused.
        /// </summary>
        public void ContinueTimeline()
        {
            var playableDirectorHelper = timelineWithCameraRoot.GetComponentInChildren<Presentation.PlayableDirectorHelper>();
            if (playableDirectorHelper == null)
            {
                return;
            }
            if (playableDirectorHelper.IsPaused)
            {
                playableDirectorHelper.Play();
            }
        }

        /// <summary>
        /// Adds a new stretched, non-raycast color image as the last child on every call. Earlier
        /// color backgrounds are not tracked or removed here.
        /// </summary>
        public void ChangeColorBackground(Color color)
        {
            GameObject backgroundImage = new GameObject("ColorBackground");
            Image image = backgroundImage.AddComponent<Image>();
            image.color = color;
            image.raycastTarget = false;
            image.rectTransform.SetParent(transform);
            image.rectTransform.localPosition = Vector3.zero;
            image.rectTransform.localRotation = Quaternion.identity;
            image.rectTransform.localScale = Vector3.one;
            image.rectTransform.anchorMax = new Vector2(1, 1);
            image.rectTransform.anchorMin = new Vector2(0, 0);
            image.rectTransform.pivot = new Vector2(0.5f, 0.5f);
        }

        /// <summary>
        /// For the keys MyLeader and OpponentLeader, the bubble is given that leader's Name when
        /// the battlefield module and leader exist; otherwise the key itself is passed. The map
        /// still stores the bubble under the original key.
        /// </summary>
        protected void OpenSpeechBubble(string key, Vector3 position, string text, GameObject target)
        {
            var keyToNotification = key;
            {
                var battlefieldModule = GameSystem.FindModule<DuelScene.BattlefieldModule>();
                if(battlefieldModule != null)
                {
                    DuelScene.Leader leader = null;
                    if (key == "MyLeader") leader = battlefieldModule.MyLeader;
                    else if (key == "OpponentLeader") leader = battlefieldModule.OpponentLeader;
                    if(leader != null)
                    {
                        keyToNotification = leader.Name;
                    }
                }
            }

            if (speechBubblePrefab == null)
                speechBubblePrefab = BundleResources.Load<SpeechBubble>("Prefabs/Cutscene/SpeechBubble");
            var bubble = Instantiate(speechBubblePrefab, transform);
            bubble.transform.localPosition = position;
            bubble.Initialize(SpeechBubbleType.Auto, keyToNotification, text, target, 0.02f);
            bubble.PlayAppearance(true);

            // Assigning by index replaces whatever earlier bubble the map held for this key.
            bubbles[key] = bubble;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a key never opened. After closing, the entry is null, so
        /// a second close or SkipTextAnimation on the same key throws a NullReferenceException.
        /// </summary>
        public void CloseSpeechBubble(string key)
        {
            bubbles[key].PlayDisappearance(true);
            bubbles[key] = null;
        }

        public void SkipTextAnimation(string name)
        {
            bubbles[name].SkipTextAnimation();
        }
        /// <summary>
        /// Returns true whenever the map holds an in-range index, even if that slot is null.
        /// Unknown keys and out-of-range indices give false and a null box.
        /// </summary>
        protected bool TryGetBox(string key, out CharacterBox characterBox)
        {
            int index;
            if (boxIndexMap.TryGetValue(key, out index))
            {
                if (0 <= index && index < characterBoxes.Length)
                {
                    characterBox = characterBoxes[index];
                    return true;
                }
            }
            characterBox = null;
            return false;
        }
        /// <summary>
        /// Throws KeyNotFoundException for unknown keys, so callers such as PlayEffectInBox check
        /// IsBoxExist first.
        /// </summary>
        protected CharacterBox GetBox(string key)
        {
            int index = boxIndexMap[key];
            var characterBox = characterBoxes[index];
            return characterBox;
        }
        protected CharacterBox GetBox(int index)
        {
            return characterBoxes[index];
        }

        /// <summary>
        /// Checks only the name map, not whether the slot holds a box.
        /// </summary>
        protected bool IsBoxExist(string key)
        {
            return boxIndexMap.ContainsKey(key);
        }

        /// <summary>
        /// The string must match a NarrationLocation member name. A failed parse logs an error and
        /// returns. Only one box may exist per location; a repeat logs a warning and keeps the
        /// existing box.
        /// </summary>
        public void ShowNarration(string locationString, string text, string color = "yellow")
        {
            // 가운데 아래 오른쪽 셋 중의 하나여야 함 보드 맨 위 위치 상관없이 고정!
            NarrationLocation location;
            try
            {
                location = (NarrationLocation)System.Enum.Parse(typeof(NarrationLocation), locationString);
            }
            catch
            {
                Debug.LogError(string.Format("ShowNarration - {0}을 NarrationLocation으로 변환할 수 없습니다.", locationString));
                return;
            }

            if (narrationBoxes.ContainsKey(location))
            {
                Debug.LogWarning(string.Format("ShowNarration - {0}위치에는 이미 나레이션 박스가 있습니다.", locationString));
                return;
            }

            if (narrationBoxPrefab == null)
            {
                narrationBoxPrefab = BundleResources.Load<NarrationBox>("Prefabs/Cutscene/NarrationBox");
            }
            var narrationBox = Instantiate(narrationBoxPrefab, transform);
            narrationBox.Initialize(location, text, color);
            narrationBoxes.Add(location, narrationBox);
            narrationBox.PlayAppearance();
        }

        /// <summary>
        /// Plays the disappearance of every narration box, then swaps in a new empty dictionary, so
        /// ShowNarration can use those locations again.
        /// </summary>
        public void HideNarration()
        {
            foreach (var narrationBoxKeyValuePair in narrationBoxes)
            {
                narrationBoxKeyValuePair.Value.PlayDisappearance();
            }

            narrationBoxes = new Dictionary<NarrationLocation, NarrationBox>();
        }

        /// <summary>
        /// Snapshots the occupied slots, then places characters that have forced slots, then fills
        /// the remaining characters into the lowest free slots. Existing boxes transform to the
        /// template of their slot, and each character's box is initialized. The new boxes appear
        /// after CharacterBoxTransformDuration, or at once if no box existed before, and the lock
        /// is freed at that time.
        /// </summary>
        public void ShowBox(Dictionary<string, string> characters, Dictionary<string, int> forcedIndices)
        {
            // Taken before any new entry is added, so only boxes that were already on screen get
            // the transformation below.
            var usedIndices = boxIndexMap.Values.ToArray();

            if (characterBoxPrefab == null)
                characterBoxPrefab = BundleResources.Load<CharacterBox>("Prefabs/Cutscene/CharacterBox");

            List<int> newBoxIndices = new List<int>();

            // Show characters with forced indices first
            foreach (var characterIndexPair in forcedIndices)
            {
                // A forced slot overwrites whatever box the slot held. The value must be within 0
                // to 3, or the array access throws.
                CharacterBox characterBox = Instantiate(characterBoxPrefab, transform);
                characterBox.CharacterBoxIndex = characterIndexPair.Value;
                characterBoxes[characterIndexPair.Value] = characterBox;
                boxIndexMap[characterIndexPair.Key] = characterIndexPair.Value;
                newBoxIndices.Add(characterIndexPair.Value);
            }

            foreach (var characterIndexPair in characters)
            {
                if (forcedIndices.ContainsKey(characterIndexPair.Key))
                {
                    continue;
                }
                // Picks the lowest empty slot; for example, with slots 0 and 1 taken, the
                // character gets slot 2. If all four are taken, boxIndex stays -1 and
                // characterBoxes[-1] throws IndexOutOfRangeException.
                int boxIndex = -1;
                for (int i = 0; i < NUM_CHARACTER_BOXES; i++)
                {
                    if (characterBoxes[i] == null)
                    {
                        boxIndex = i;
                        break;
                    }
                }

                CharacterBox characterBox = Instantiate(characterBoxPrefab, transform);

                characterBox.CharacterBoxIndex = boxIndex;
                characterBoxes[boxIndex] = characterBox;
                boxIndexMap[characterIndexPair.Key] = boxIndex;
                newBoxIndices.Add(boxIndex);
            }

            // Earlier boxes switch to the template for their slot, because the number and
            // positions of boxes have changed.
            foreach (var boxIndex in usedIndices)
            {
                var template = GetBoxTemplate(boxIndex);
                characterBoxes[boxIndex].PlayTransformationAs(template);
            }

            // Setup new boxes
            foreach (var characterIndexPair in characters)
            {
                // Only keys of characters are initialized here, so a forcedIndices key absent from
                // characters gets a slot but no Initialize call.
                int boxIndex = boxIndexMap[characterIndexPair.Key];

                var box = characterBoxes[boxIndex];
                var template = GetBoxTemplate(boxIndex);

                // default background type은 아래와 같이 카드일 때 베틀필드 배경에서 보드 배경으로 바뀌는 연출에만 쓰이고 있음.
                // 정보 박스일 때는 무조건 베틀 보드 배경으로 보여야 함. 
                // 배틀필드에서 카드 연출을 할 때 배경이 정보일 때는 false로 해주고 카드일 때는 true로 해 줌. 즉 토글.
                // 토글을 위해 템플릿을 임의로 바꾸는 방식이 채택됨. 결과적으로 카드 연출 끝나고 템플릿을 원복하지 않는 형태가 나옴.
                // 바꿔준다, 안 바꿔준다 하는 것은 단지 배경 이미지만을 배틀필드 배경으로 하느냐. 아니면 아티스트의 선정 이미지로 하느냐를 결정한다.
                template.BackgroundType = defaultCharacterBoxBackgroundType;

                // A key that is a card ID is initialized from card data. Any other key is treated
                // as a name and passes its value to the name-based Initialize.
                if (ZenviRen.Data.DB.CardDataRepository.Contains(characterIndexPair.Key))
                {
                    box.Initialize(ZenviRen.Data.DB.CardDataRepository.GetCardData(characterIndexPair.Key), template);
                }
                else
                {
                    // characterIndexPair.Key == Speaker를 입력해 준다.(카드, 리더, 슬롯 등...)
                    // 컷신 시나리오 에디터에서 화자의 이름과 캐릭터의 이름을 입력한다.
                    // 두 개가 일치하면 동일한 박스로 이어서 연출을 진행한다.(화자를 캐릭터 이름과 다르게 변경해서는 안 된다.)
                    // 그러나 화자 A에 캐릭터 b, 화자 B에 캐릭터 A 이런 식으로 바꿀 수 는 있다.
                    box.Initialize(characterIndexPair.Key, characterIndexPair.Value, template);
                }
            }

            {
                // Waiting one transform duration lets the earlier boxes finish moving before the
                // new ones appear. With no earlier boxes the delay is 0.
                float delay = usedIndices.Length <= 0 ? 0f : ZenviRen.Data.DB.CutsceneDataRepository.PresentationData.CharacterBoxTransformDuration;
                CutsceneController.Lock("DialogueBase.ShowBox");
                Sequence seq = DOVirtualEx.DelayedCallFix(delay, () =>
                {
                    foreach (var boxIndex in newBoxIndices)
                    {
                        characterBoxes[boxIndex].PlayAppearance();
                    }
                    CutsceneController.Free("DialogueBase.ShowBox");
                });
                CutsceneController.EasyAddToTweenKeeper(seq);
            }
        }

        /// <summary>
        /// The entry "*" hides every box. Otherwise each name is removed and its slot emptied, then
        /// slot 2 moves into a freed slot 0 and slot 3 into a freed slot 1. Example: boxes at 0, 1
        /// and 2; removing the one at 0 moves the box from 2 into 0 and leaves 2 empty. The moved
        /// box is remapped by its Name, so Name must equal its map key. An unknown name throws
        /// KeyNotFoundException.
        /// </summary>
        private void RemoveBox(List<string> characters)
        {
            // Remove box
            if (characters.Contains("*"))
            {
                HideBoxAll();
            }
            else
            {
                foreach (var characterName in characters)
                {
                    int boxIndex = boxIndexMap[characterName];
                    boxIndexMap.Remove(characterName);

                    characterBoxes[boxIndex].PlayDisappearance();
                    characterBoxes[boxIndex] = null;

                    // Adjust list of characterbox
                    if (boxIndex == 0 && characterBoxes[2] != null)
                    {
                        characterBoxes[0] = characterBoxes[2];
                        characterBoxes[2] = null;
                        boxIndexMap[characterBoxes[0].Name] = 0;
                    }
                    if (boxIndex == 1 && characterBoxes[3] != null)
                    {
                        characterBoxes[1] = characterBoxes[3];
                        characterBoxes[3] = null;
                        boxIndexMap[characterBoxes[1].Name] = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Removal and the disappearance animations start at once. After
        /// CharacterBoxDisappearDuration, each remaining box transforms to its slot's template,
        /// which covers boxes moved by RemoveBox, and the lock is freed.
        /// </summary>
        public void HideBox(List<string> characters)
        {
            RemoveBox(characters);

            CutsceneController.Lock("DialogueBase.HideBox");

            float delay = ZenviRen.Data.DB.CutsceneDataRepository.PresentationData.CharacterBoxDisappearDuration;
            Sequence seq = DOVirtualEx.DelayedCallFix(delay, () =>
            {
                // Restore characterbox's size
                for (int i = 0; i < NUM_CHARACTER_BOXES; ++i)
                {
                    if (characterBoxes[i] != null)
                    {
                        var template = GetBoxTemplate(i);
                        characterBoxes[i].PlayTransformationAs(template);
                    }
                }
                CutsceneController.Free("DialogueBase.HideBox");
            });
            CutsceneController.EasyAddToTweenKeeper(seq);
        }

        /// <summary>
        /// Removes the given boxes, then after CharacterBoxDisappearDuration calls ShowBox with no
        /// forced slots. ShowBox takes its own lock inside the callback before this method frees
        /// its lock.
        /// </summary>
        public void HideAndShowBox(List<string> charactersToHide, Dictionary<string, string> charactersToShow)
        {
            RemoveBox(charactersToHide);
            float delay = ZenviRen.Data.DB.CutsceneDataRepository.PresentationData.CharacterBoxDisappearDuration;
            CutsceneController.Lock("DialogueBase.HideAndShowBox");
            Sequence seq = DOVirtualEx.DelayedCallFix(delay, () =>
            {
                ShowBox(charactersToShow, new Dictionary<string, int>());
                CutsceneController.Free("DialogueBase.HideAndShowBox");
            });
        }

        /// <summary>
        /// Clears the map and plays the disappearance of every occupied slot, leaving all four
        /// slots free. No lock or delay is used.
        /// </summary>
        public void HideBoxAll()
        {
            boxIndexMap.Clear();

            for (int i = 0; i < NUM_CHARACTER_BOXES; ++i)
            {
                if (characterBoxes[i] != null)
                {
                    characterBoxes[i].PlayDisappearance();
                    characterBoxes[i] = null;
                }
            }
        }

        /// <summary>
        /// Each key names a shown box and each value is the image path for it. An unknown name
        /// throws KeyNotFoundException.
        /// </summary>
        public void ChangeBoxImage(Dictionary<string, string> characters)
        {
            foreach (var characterIndexPair in characters)
            {
                var name = characterIndexPair.Key;
                var path = characterIndexPair.Value;

                var box = characterBoxes[boxIndexMap[name]];
                box.ChangeImage(path);
            }
        }

        /// <summary>
        /// Keys without a box are skipped silently.
        /// </summary>
        public void ChangeBoxBackgroundToBattlefieldBackground(string key)
        {
            if (TryGetBox(key, out CharacterBox box))
            {
                box.ChangeToBattlefieldBackground();
            }
        }

        /// <summary>
        /// Only the keys are used; the values are ignored. The same applies to the other dictionary
        /// overloads below.
        /// </summary>
        public void ChangeBoxBackgroundToBattlefieldBackground(Dictionary<string, string> characters)
        {
            foreach (var characterIndexPair in characters)
            {
                var key = characterIndexPair.Key;
                ChangeBoxBackgroundToBattlefieldBackground(key);
            }
        }

        /// <summary>
        /// The sprite is loaded for each call; if loading yields null, the box keeps its current
        /// background.
        /// </summary>
        public void ChangeBoxBackgroundToImageBackground(string key, string imagePath)
        {
            if (TryGetBox(key, out CharacterBox box))
            {
                Sprite imageSprite = BundleResources.Load<Sprite>(imagePath);
                if (imageSprite != null)
                {
                    box.ChangeToImageBackground(imageSprite);
                }
            }
        }

        public void ChangeBoxBackgroundToImageBackground(Dictionary<string, string> characters, string imagePath)
        {
            foreach (var characterIndexPair in characters)
            {
                var key = characterIndexPair.Key;
                ChangeBoxBackgroundToImageBackground(key, imagePath);
            }
        }

        public void ChangeBoxBackgroundToColorBackground(string key, Color color)
        {
            if (TryGetBox(key, out CharacterBox box))
            {
                box.ChangeToColorBackground(color);
            }
        }

        public void ChangeBoxBackgroundToColorBackground(Dictionary<string, string> characters, Color color)
        {
            foreach (var characterIndexPair in characters)
            {
                var key = characterIndexPair.Key;
                ChangeBoxBackgroundToColorBackground(key, color);
            }
        }

        /// <summary>
        /// Takes effect on the next ShowBox, which writes this value into each template it
        /// initializes boxes with.
        /// </summary>
        public void ChangeDefaultBoxBackgroundType(CharacterBoxBackgroundType backgroundType)
        {
            defaultCharacterBoxBackgroundType = backgroundType;
        }

        /// <summary>
        /// The box stays in its slot, but its map key changes from the character name to the card
        /// ID, so later calls must use the card ID. If the card ID is already mapped, no entry is
        /// added, and the box then has no key in the map.
        /// </summary>
        public void ChangeBoxCharacter(Dictionary<string, string> characters, string EffectName)
        {
            foreach (var characterIndexPair in characters)
            {
                var characterName = characterIndexPair.Key; // 리더 이름
                var cardId = characterIndexPair.Value; // 카드 원본 아이디
                int index = boxIndexMap[characterName];
                var box = characterBoxes[index];
                // 기존의 data를 이용해서 갱신한다.
                box.ChangeCharacter(ZenviRen.Data.DB.CardDataRepository.GetCardData(cardId));

                // 딕셔너리 갱신
                boxIndexMap.Remove(characterName);
                if (boxIndexMap.ContainsKey(cardId) == false)
                {
                    boxIndexMap.Add(cardId, index);
                }
            }

            // A non-empty effect name is played once under this object, reset to the local origin,
            // identity rotation and unit scale.
            if (EffectName.IsNullOrEmpty() == false)
            {
                EffectTool.PlayOnce(EffectName, transform, true,
                    (GameObject effect) =>
                    {
                        effect.transform.localPosition = Vector3.zero;
                        effect.transform.localRotation = Quaternion.identity;
                        effect.transform.localScale = Vector3.one;
                    });
            }
        }
        /// <summary>
        /// Names without a box are skipped.
        /// </summary>
        public void ControlBoxGrayScale(Dictionary<string, string> characters, bool isOn)
        {
            foreach (var characterIndexPair in characters)
            {
                string boxName = characterIndexPair.Key;
                if (TryGetBox(boxName, out CharacterBox box))
                {
                    box.ControlGrayScale(isOn);
                }
            }
        }

        /// <summary>
        /// A null dictionary or null option values are skipped. Grayscale is only turned on here,
        /// because the call runs only when UseGrayScale is true. Card effects are applied only when
        /// UseFx is set and indices are given.
        /// </summary>
        public void ApplyCustomBoxOptions(Dictionary<string, CustomOption> characters)
        {
            if (characters == null)
            {
                return;
            }
            foreach (var characterIndexPair in characters)
            {
                if (characterIndexPair.Value == null)
                {
                    continue;
                }
                string boxName = characterIndexPair.Key;
                CustomOption characterOption = characterIndexPair.Value;

                if (TryGetBox(boxName, out CharacterBox box))
                {
                    if (characterOption.UseFx && characterOption.SelectedFxIndices != null)
                    {
                        box.SetCardFx(boxName, characterOption.SelectedFxIndices);
                    }
                    if (characterOption.UseGrayScale)
                    {
                        box.ControlGrayScale(characterOption.UseGrayScale);
                    }
                }
            }
        }

        /// <summary>
        /// The overlay tween belongs to the battlefield background. The lock is freed by the
        /// callback passed into ControlOverlay.
        /// </summary>
        public void ControlBackgroundOverlay(float endAlpha, float duration, bool isCustomStart, float startAlpha)
        {
            CutsceneController.Lock("DialogueBase.ControlBackgroundOverlay");
            var doduelSceneMainModule = GameSystem.FindModule<DuelScene.DuelSceneMainModule>();
            BattlefieldBackground battlefieldBackground = doduelSceneMainModule.Background;
            Tween tween = battlefieldBackground.ControlOverlay(endAlpha, duration, isCustomStart, startAlpha, () => CutsceneController.Free("DialogueBase.ControlBackgroundOverlay"));
            CutsceneController.EasyAddToTweenKeeper(tween);
        }

        /// <summary>
        /// Waiting time is the longest clip among the group's variations plus delay. Example:
        /// variations of 1.2 and 2.0 seconds with delay 0.5 free the lock at 2.5 seconds. The sound
        /// itself starts at delay + 0.1, so at 0.6 seconds here.
        /// </summary>
        public void PlaySoundEffect(string soundName, bool waitDuringPlay, float delay)
        {
            CutsceneController.Lock("DialogueBase.PlaySoundEffect");

            float effectCompleteTime = 0f;
            if (waitDuringPlay)
            {
                float maxSoundDuration = 0f;
                var soundVariations = MasterAudio.GetAllVariationsOfGroup(soundName);
                foreach (var variation in soundVariations)
                {
                    float soundLength = variation.Source.clip.length;
                    maxSoundDuration = maxSoundDuration > soundLength ? maxSoundDuration : soundLength;
                }
                effectCompleteTime = maxSoundDuration + delay;
            }

            {
                Sequence soundSequence = DOVirtualEx.DelayedCallFix(delay + 0.1f, () =>
                {
                    Sound.SoundModule.PlaySoundGroup(soundName);
                });

                Sequence seq = DOVirtualEx.DelayedCallFix(effectCompleteTime, () =>
                {
                    CutsceneController.Free("DialogueBase.PlaySoundEffect");
                });

                CutsceneController.EasyAddToTweenKeeper(soundSequence);
                CutsceneController.EasyAddToTweenKeeper(seq);
            }
        }

        /// <summary>
        /// The voice starts immediately. Its returned duration sets the lock time only when waiting
        /// is requested and the duration is positive; otherwise the lock frees after 0 seconds.
        /// </summary>
        public void PlayLeaderVoice(string leaderName, IxmeZa.VoiceHelper.VoiceType voiceType, int index, bool waitDuringPlay)
        {
            CutsceneController.Lock("DialogueBase.PlayLeaderVoice");

            float effectCompleteTime = 0f;
            float duration = VoiceHelper.PlayVoiceAnywhere(leaderName, voiceType, index);
            if (waitDuringPlay && duration > 0)
            {
                effectCompleteTime = duration;
            }

            Sequence seq = DOVirtualEx.DelayedCallFix(effectCompleteTime, () =>
            {
                CutsceneController.Free("DialogueBase.PlayLeaderVoice");
            });

            CutsceneController.EasyAddToTweenKeeper(seq);
        }

        /// <summary>
        /// With isTransition the fade image moves under the persistent layer. The parsed color's
        /// alpha is set to 0 so the fade starts transparent and rises to targetAlpha. With
        /// isParallel the lock frees at max(0.1, duration - 0.2): 1.0 gives 0.8 and 0.25 gives 0.1.
        /// Otherwise it frees when the fade completes.
        /// </summary>
        public void FadeOut(string color, float duration, float targetAlpha, bool isTransition, bool isParallel)
        {
            CutsceneController.Lock("DialogueBase.FadeOut");

            if (isTransition)
            {
                fadeImage.rectTransform.SetParent(CutsceneController.GetPersistentLayer().transform);
            }

            // Fade out 코루틴과 병렬로 진행
            fadeImage.rectTransform.SetAsLastSibling();

            Color convCol;
            ColorUtility.TryParseHtmlString(color, out convCol);
            convCol.a = 0f;
            fadeImage.color = convCol;
            var fadeOutTween = fadeImage.DOFade(targetAlpha, duration);
            if (isParallel)
            {
                float delayTime = Mathf.Max(0.1f, duration - .2f);
                Sequence releaseSeq = DOVirtualEx.DelayedCallFix(delayTime, () =>
                {
                    CutsceneController.Free("DialogueBase.FadeOut");
                });
                CutsceneController.EasyAddToTweenKeeper(releaseSeq);
            }
            else
            {
                fadeOutTween.OnComplete(() =>
                {
                    CutsceneController.Free("DialogueBase.FadeOut");
                });
            }
            // The tween is stored in ActiveTweenPool under the fade image's hash code.
            ActiveTweenPool.Instance.Add(fadeImage.GetHashCode(), fadeOutTween);
        }

        /// <summary>
        /// Always moves the fade image to the persistent layer and takes no lock. Color.black is
        /// already opaque, so the screen turns black at once and the tween holds alpha at 1 for
        /// FadeOutDuration.
        /// </summary>
        public void FadeOutOnSkip()
        {
            float duration = ZenviRen.Data.DB.CutsceneDataRepository.PresentationData.FadeOutDuration;
            {
                fadeImage.rectTransform.SetParent(CutsceneController.GetPersistentLayer().transform);

                // Fade out 코루틴과 병렬로 진행
                fadeImage.rectTransform.SetAsLastSibling();

                fadeImage.color = Color.black;
                var fadeOutTween = fadeImage.DOFade(1f, duration);
                ActiveTweenPool.Instance.Add(fadeImage.GetHashCode(), fadeOutTween);
            }
        }

        /// <summary>
        /// A Fade object already under the persistent layer, such as one moved there by FadeOut
        /// with isTransition, is faded to 0 too. When that object is this dialogue's own fade
        /// image, it is moved back under this object on completion; any other such object is
        /// destroyed. With startBlack, both images jump to the given color at full alpha before
        /// fading.
        /// </summary>
        public void FadeIn(float duration, bool isParallel, bool startBlack, string color)
        {
            CutsceneController.Lock("DialogueBase.FadeIn");

            Color convCol;
            ColorUtility.TryParseHtmlString(color, out convCol);

            GameObject transitionalFade = CutsceneController.GetPersistentLayer().FindChildByName("Fade");
            if (transitionalFade != null)
            {
                var fadeImage2 = transitionalFade.GetComponent<Image>();
                if (startBlack)
                {
                    fadeImage2.color = convCol;
                    fadeImage2.color = fadeImage2.color.OverrideAlpha(1);
                }
                Tween fadeInTween2 = fadeImage2.DOFade(0, duration);
                fadeInTween2.OnComplete(() =>
                {
                    if (fadeImage.gameObject.Equals(transitionalFade) == false)
                    {
                        Destroy(transitionalFade);
                    }
                    else
                    {
                        transitionalFade.transform.SetParent(transform);
                    }
                });
                ActiveTweenPool.Instance.Add(fadeImage2.GetHashCode(), fadeInTween2);
            }

            if (startBlack)
            {
                fadeImage.color = convCol;
                fadeImage.color = fadeImage.color.OverrideAlpha(1);
            }
            Tween fadeInTween = fadeImage.DOFade(0, duration);
            // With isParallel the lock frees immediately while the fade keeps running, and with
            // startBlack the fade image moves under the persistent layer. Otherwise the lock frees
            // when the fade completes.
            if (isParallel)
            {
                if (startBlack)
                {
                    fadeImage.transform.SetParent(CutsceneController.GetPersistentLayer().transform);
                }
                CutsceneController.Free("DialogueBase.FadeIn");
            }
            else
            {
                fadeInTween.OnComplete(() =>
                {
                    CutsceneController.Free("DialogueBase.FadeIn");
                });
            }
            ActiveTweenPool.Instance.Add(fadeImage.GetHashCode(), fadeInTween);
        }

        /// <summary>
        /// Adds a new centered 640 by 640 bold text at size 36 on every call. It fades in from
        /// alpha 0 to 1 over one second, and the lock is held for that second.
        /// </summary>
        public void ShowText(string text)
        {
            float animationDuration = 1f;

            var textGameObject = gameObject.AddChild("CutsceneText");
            var textComponent = textGameObject.AddComponent<Text>();
            textComponent.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            textComponent.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            textComponent.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 640);
            textComponent.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 640);
            textComponent.rectTransform.localPosition = Vector3.zero;
            textComponent.rectTransform.pivot = Vector2.one / 2;
            textComponent.font = Localization.FontManager.FindFont(Localization.FontEnum.BMDOHYEON, Localization.Language.English);
            textComponent.fontSize = 36;
            textComponent.fontStyle = FontStyle.Bold;
            textComponent.alignment = TextAnchor.MiddleCenter;
            Localization.FontManager.CheckDefaultFont(textComponent).text = text;

            var textAppearTween = textComponent.DOFade(1, animationDuration);
            textAppearTween.ChangeStartValue(0f);

            CutsceneController.Lock("DialogueBase.ShowText");
            Sequence seq = DOVirtualEx.DelayedCallFix(animationDuration, () =>
            {
                CutsceneController.Free("DialogueBase.ShowText");
            });
            CutsceneController.EasyAddToTweenKeeper(seq);
        }

        /// <summary>
        /// Fades out the found CutsceneText over one second, then destroys it and frees the lock.
        /// Without such a child it returns without taking a lock.
        /// </summary>
        public void HideText()
        {
            float animationDuration = 1f;

            var textGameObject = gameObject.FindChild("CutsceneText");
            if (textGameObject == null)
            {
                return;
            }

            var textComponent = textGameObject.GetComponent<Text>();

            var textDisappearTween = textComponent.DOFade(0, animationDuration);

            CutsceneController.Lock("DialogueBase.HideText");
            Sequence seq = DOVirtualEx.DelayedCallFix(animationDuration, () =>
            {
                textGameObject.DestroySelf();
                CutsceneController.Free("DialogueBase.HideText");
            });
            CutsceneController.EasyAddToTweenKeeper(seq);
        }

        /// <summary>
        /// Dispatches the battle log and then holds the lock for a fixed 2.0 seconds, however long
        /// the log is shown.
        /// </summary>
        public void PrintBattleLog(string text)
        {
            float duration = 2.0f; // 배틀로그 출력 시간
            new Presentation.ShowBattleLog(text).Dispatch(null);

            CutsceneController.Lock("DialogueBase.PrintBattleLog");
            Sequence seq = DOVirtualEx.DelayedCallFix(duration, () =>
            {
                CutsceneController.Free("DialogueBase.PrintBattleLog");
            });
            CutsceneController.EasyAddToTweenKeeper(seq);
        }

        /// <summary>
        /// Dispatches a speech request for the local player's leader, whose name comes from the
        /// duel's MyPlayerNo. No lock is taken, so the cutscene does not wait for the bubble.
        /// </summary>
        public void SayLeader(Func<string> speechFunc, SpeechBubbleType speechBubbleType, DuelScene.Leader.SpeechTarget SpeechTarget, float duration)
        {
            var duelSceneMainModule = GameSystem.FindModule<DuelScene.DuelSceneMainModule>();
            {
                var duel = duelSceneMainModule.Duel;
                new DuelScene.Leader.LeaderCutsceneSpeech
                {
                    SpeechFunc = speechFunc,
                    Duration = duration,
                    BubbleType = speechBubbleType,
                    SpeechTarget = SpeechTarget,
                    LeaderName = duel.GetLeader(duel.MyPlayerNo).Name
                }.Dispatch();
            }
        }

        /// <summary>
        /// Only dispatches the hide request; no lock or delay is used.
        /// </summary>
        public void HideLeaderSpeechBubble(DuelScene.Leader.SpeechTarget SpeechTarget)
        {
            new DuelScene.Leader.HideLeaderCutsceneSpeech()
            {
                SpeechTarget = SpeechTarget
            }.Dispatch();
        }

        /// <summary>
        /// Dispatches a slot speech request without taking a lock.
        /// </summary>
        public void SaySlot(string speech, SpeechBubbleType speechBubbleType, EvtaRel.SlotEnum slotEnum, float duration)
        {
            new DuelScene.Slot.SlotCutsceneSpeech
            {
                Speech = speech,
                Duration = duration,
                BubbleType = speechBubbleType,
                SlotEnum = slotEnum
            }.Dispatch();
        }

        /// <summary>
        /// isHideAll is passed through with the slot so the receiver can decide whether to hide one
        /// slot or all.
        /// </summary>
        public void HideSlotSpeechBubble(EvtaRel.SlotEnum slotEnum, bool isHideAll)
        {
            new DuelScene.Slot.HideSlotCutsceneSpeech()
            {
                SlotEnum = slotEnum,
                IsHideAll = isHideAll
            }.Dispatch();
        }

        /// <summary>
        /// Adds a WorldmapTransition component on a new child object and holds the lock until its
        /// Play callback runs. That callback destroys the component and frees the lock.
        /// </summary>
        public void PlayWorldmapTransition(string path)
        {
            var gameObject = new GameObject("WorldmapTransition");
            gameObject.transform.SetParent(transform);

            var worldmapTransition = gameObject.AddComponent<Worldmap.WorldmapTransition>();
            CutsceneController.Lock("DialogueBase.PlayWorldmapTransition");
            worldmapTransition.Play(path, () =>
            {
                Destroy(worldmapTransition);
                CutsceneController.Free("DialogueBase.PlayWorldmapTransition");
            });
        }
    }
}
