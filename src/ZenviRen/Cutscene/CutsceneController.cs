/*
 * Runs a cutscene as a chain of queued shots inside a Melvezo module. A PlayCutsceneMessage, or a
 * direct Play call, clears the previous cutscene and builds a dialogue object. Each parsed take
 * then enqueues its shots through AddShot, AddHold, AddYield or AddForceWin, and the Process
 * coroutine shows the shots one at a time. After each shown shot, a looping touch-to-proceed flash
 * and an auto-continue timer start. Process only waits after a shot while a named lock is held;
 * Lock and Free keep per-key counts and dispatch ContinueMessage when none remain. A Yield shot
 * pauses Process until a Continue-typed PlayCutsceneMessage arrives, and play requests that come
 * in while shots are pending are deferred until the current cutscene ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Melvezo;
using DG.Tweening;
using EvtaRel;
using IxmeZa;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.UI;
using ZenviRen.Presentation;
using SELRINOR.Network;
using ZenviRen.Cutscene.Take;
using ZenviRen.DuelScene;
using ZenviRen.UI.Modal;

namespace ZenviRen.Cutscene
{
    public partial class CutsceneController : Melvezo.Module
    {
        /// <summary>
        /// Looping colour tween on the touch-to-proceed text. It is rewound before being killed, so
        /// the text returns to its pre-tween colour whenever a new shot shows, a yield starts, the
        /// cutscene ends or CleanUp runs.
        /// </summary>
        public Tween FlashMessageTween { get; private set; } = null;
        /// <summary>
        /// Set by a Yield shot's Show and cleared in Process once a Continue message arrives; while
        /// it is true, Play refuses to start a new cutscene.
        /// </summary>
        public bool Yielded { get; private set; } = false;

        /// <summary>
        /// One step of a cutscene. Show runs when Process dequeues it, and Skip runs on a
        /// pointer-up or an auto-continue while the shot sits in currentShots. Type is only
        /// compared with Yield, in Continue.
        /// </summary>
        private class CutsceneShot
        {
            public CutsceneShotType Type;
            public Action Show;
            public Action Skip;
        }

        private class ContinueMessage : MessageBase { }

        [Melvezo.SceneObject("Front UI Layer/Cutscene Layer/TouchToProceedText")]
        private Text touchToProceedText;
        [Melvezo.SceneObject("Front UI Layer/Cutscene Layer/TouchToProceedTextBottomRightTransform")]
        private RectTransform touchToProceedTextBottomRightTransform;
        [Melvezo.SceneObject("Front UI Layer/Cutscene Layer/TouchToProceedTextBottomCenterTransform")]
        private RectTransform touchToProceedTextBottomCenterTransform;
        [Melvezo.SceneObject("Front UI Layer/Cutscene Layer/Button_SKIP")]
        private Button skipButton;
        /// <summary>
        /// Shots not yet shown; filled while takes create their shots in Initialize, then drained
        /// by Process.
        /// </summary>
        private Queue<CutsceneShot> queue = new Queue<CutsceneShot>();
        /// <summary>
        /// Holds the shot Process is currently on, which SkipInternal targets; it is cleared at the
        /// end of each loop pass, and together with queue it tells the Play handler whether a
        /// cutscene is running.
        /// </summary>
        private Queue<CutsceneShot> currentShots = new Queue<CutsceneShot>();
        private Action onEndCutscene = null;
        private Chore processChore;
        private Chore checkPointerChore;
        /// <summary>
        /// Compared with the argument of Continue; it is written when a yield is enqueued, again
        /// when that yield is shown, and reset to Action by CleanUp.
        /// </summary>
        private YieldType yieldType;

        public Tween AutoContinueTimer { get; private set; } = null;
        /// <summary>
        /// Lets a take lengthen the flash delay of the next shown shot; Process resets it to zero
        /// after every shot with a Show action.
        /// </summary>
        public float WaitTakeDuration { get; set; } = 0f;
        /// <summary>
        /// Set when skip-all fades the dialogue out, so the next Initialize fades the new dialogue
        /// in from black.
        /// </summary>
        private bool isPreviousDialogueSkipped = false;
        /// <summary>
        /// True when the last skip came from the auto-continue timer, in which case the next shot
        /// uses a fixed 0.5 second flash delay.
        /// </summary>
        private bool isAutoSkip = false;
        private const string KEY = "CutsceneController";
        /// <summary>
        /// Tweens registered by takes that CleanUp kills together.
        /// </summary>
        private List<Tween> TweenKeeper = new List<Tween>();

        /// <summary>
        /// Reference counts per lock key. For example, Lock("a") twice gives 2, and two Free("a")
        /// calls drop it to 0 and remove the key; the empty map then triggers a ContinueMessage.
        /// </summary>
        private Dictionary<string, int> locks = new Dictionary<string, int>();
        /// <summary>
        /// Ignored when no dialogue exists, that is before Initialize and after CleanUp, so stray
        /// locks cannot hold a later cutscene.
        /// </summary>
        private void LockScheduling(string key)
        {
            if (dialogue == null) return;
            if (locks.ContainsKey(key))
            {
                locks[key] += 1;
            }
            else
            {
                locks[key] = 1;
            }
        }
        /// <summary>
        /// Decrements the key and removes it at zero. An unknown key logs an error and clears every
        /// lock, releasing all holders at once. Any call that leaves the map empty dispatches
        /// ContinueMessage.
        /// </summary>
        private void FreeScheduling(string key)
        {
            if (dialogue == null) return;
            if (locks.ContainsKey(key))
            {
                locks[key] -= 1;
                if (locks[key] < 1)
                {
                    locks.Remove(key);
                }
            }
            else
            {
                Debug.LogError(string.Format("CutsceneController: {0}를 찾을 수 없습니다.", key));
                locks.Clear();
            }
            if (locks.Count == 0)
            {
                GameSystem.Dispatch(new ContinueMessage());
            }
        }
        /// <summary>
        /// Static entry point for takes and other modules; does nothing when the controller is not
        /// registered.
        /// </summary>
        public static void Lock(string key)
        {
            var cutscene = Melvezo.GameSystem.FindModule<CutsceneController>();
            if (cutscene != null)
                cutscene.LockScheduling(key);
        }
        public static void Free(string key)
        {
            var tutorial = Melvezo.GameSystem.FindModule<CutsceneController>();
            if (tutorial != null)
                tutorial.FreeScheduling(key);
        }
        /// <summary>
        /// Returns the layer created in OnRegistered, or null when the controller is not
        /// registered.
        /// </summary>
        public static GameObject GetPersistentLayer()
        {
            var cutscene = Melvezo.GameSystem.FindModule<CutsceneController>();
            if (cutscene != null)
                return cutscene.persistentLayer;
            return null;
        }

        public static void EasyAddToTweenKeeper(Tween tween)
        {
            var cutscene = Melvezo.GameSystem.FindModule<CutsceneController>();
            if (cutscene != null)
                cutscene.AddToTweenKeeper(tween);
        }

        /// <summary>
        /// Hides the cutscene layer, creates the Process and pointer-polling chores without
        /// starting them, wires the skip-all button to a confirmation modal, and builds the
        /// persistent layer.
        /// </summary>
        public override void OnRegistered()
        {
            cutsceneLayer.SetActive(false);
            processChore  = Chore.Create(Process);
            checkPointerChore = Chore.Create(CheckPointer);
            skipButton.onClick.AddListener(delegate ()
            {
                new ModalModule.OpenDialogueMessage
                {
                    Description = LocalizationDataRepository.TranslateText("Text/Dialogue/Popup/Comment/AskSkip"),
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                    CancelText = LocalizationDataRepository.TranslateText("Text/Button/Cancel"),
                    OnConfirmAction = delegate ()
                    {
                        // The button may have been hidden while the modal was open, in which case
                        // confirming does nothing.
                        if (skipButton.IsActive())
                        {
                            // The fade path marks the next cutscene to fade in, then delays the
                            // end callback, the cleanup and the next deferred play by 0.8 seconds
                            // so the fade-out can be seen.
                            if (dialogue.FadeOutWhenSkipped)
                            {
                                dialogue.FadeOutOnSkip();
                                isPreviousDialogueSkipped = true;
                                DOVirtualEx.DelayedCallFix(0.8f, delegate ()
                                {
                                    if (onEndCutscene != null)
                                    {
                                        onEndCutscene();
                                    }
                                    CleanUp();
                                    PlayNextCutsceneMessage();
                                }, false);
                                return;
                            }
                            // The end callback must run before CleanUp, because CleanUp sets
                            // onEndCutscene to null without calling it.
                            if (onEndCutscene != null)
                            {
                                onEndCutscene();
                            }
                            CleanUp();
                            PlayNextCutsceneMessage();
                        }
                    }
                }.Dispatch();
            }
            );

            // The layer is a sibling of the cutscene layer under the same parent, placed last so
            // it draws above it, and deactivating the cutscene layer does not hide it.
            persistentLayer = new GameObject("PersistentLayer");
            var persistLayerRect = persistentLayer.AddComponent<RectTransform>();
            persistLayerRect.SetParent(cutsceneLayer.transform.parent);
            persistLayerRect.localPosition = Vector3.zero;
            persistLayerRect.localScale = Vector3.one;
            persistentLayer.transform.localRotation = Quaternion.identity;
            persistentLayer.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Replays one deferred request after 0.1 seconds. Both shot queues are empty by then, so
        /// the Play handler runs it instead of deferring it again.
        /// </summary>
        void PlayNextCutsceneMessage()
        {
            if (nextPlayCutsceneMessage.Count > 0)
            {
                var playCutsceneMessage = nextPlayCutsceneMessage.Dequeue();
                playCutsceneMessage.DelayedDispatch(0.1f);
            }
        }

        /// <summary>
        /// FIFO of non-Continue play requests that arrived while shots were pending; each finished
        /// or skipped cutscene releases one.
        /// </summary>
        Queue<PlayCutsceneMessage> nextPlayCutsceneMessage = new Queue<PlayCutsceneMessage>();

        public override void OnUnregistering()
        {
            if (processChore.IsExecuting)
                processChore.Cancel();
        }

        /// <summary>
        /// Fades every Image under the notch cover, and only does so when notch support is enabled
        /// and the cover object exists; the cover is looked up again on each call.
        /// </summary>
        void SetCutsceneNotchCoverActive (bool active)
        {
            if (!NotchSupport.Enabled) return;

            cutsceneNotchCover = GameObjectEx.Find("Front UI Layer/CutsceneNotchCover");
            if (cutsceneNotchCover == null)
                return;

            Image[] images = cutsceneNotchCover.GetComponentsInChildren<Image>();
            if (images.IsNullOrEmpty())
                return;

            // The cover is activated before fading in, but only deactivated in the fade-out's
            // completion callback.
            if (active)
            {
                cutsceneNotchCover.SetActive(true);
            }

            float alpha = active ? 1f : 0f;
            // The fade is tracked in ActiveTweenPool under the cover's hash code, so a new request
            // replaces a running fade.
            Sequence sequence = (Sequence)ActiveTweenPool.Instance.FindTween(cutsceneNotchCover.GetHashCode());
            float duration = 0.3f;
            // A still-running fade scales the time by the remaining alpha distance of the first
            // image. For example, fading out from alpha 0.4 takes 0.3 × 0.4 = 0.12 s, and an alpha
            // already at the target gives 0, which only kills the running fade.
            if (sequence != null && !sequence.IsComplete())
            {
                duration *= Math.Abs(alpha - images[0].color.a);
            }

            if (duration > 0)
            {
                ActiveTweenPool.Instance.Kill(cutsceneNotchCover.GetHashCode());
                sequence = DOTween.Sequence();
                foreach (Image image in images)
                {
                    sequence.Join(image.DOFade(alpha, duration));
                }
                if (!active)
                {
                    sequence.OnComplete(delegate ()
                    {
                        cutsceneNotchCover.SetActive(false);
                    });
                }
                ActiveTweenPool.Instance.Add(cutsceneNotchCover.GetHashCode(), sequence);
            }
            else
            {
                ActiveTweenPool.Instance.Kill(cutsceneNotchCover.GetHashCode());
            }
        }

        /// <summary>
        /// Activates the layer and notch cover, then creates the dialogue, which sets the skip-all
        /// button and text position for its type. Next it parses and adjusts the takes, and each
        /// take enqueues its shots into queue; one non-skippable take hides skip-all for the whole
        /// cutscene. The callback is replaced only when one is given.
        /// </summary>
        void Initialize (CutsceneType type, string dialogueKey, string jsonString, string[] parameters, Action onEndCutscene_)
        {
            cutsceneLayer.SetActive(true);
            cutsceneLayer.transform.localScale = Vector3.one;
            SetCutsceneNotchCoverActive(true);
            dialogue = CreateDialogue(type);
            var takes = DialougeFactory.AdjustTakes(DialougeFactory.CreateTakesWithJsonString(jsonString));
            // Follows a faded skip-all, so the new dialogue fades in from black instead of
            // appearing at once.
            if (isPreviousDialogueSkipped)
            {
                var duration = CutsceneDataRepository.PresentationData.FadeInDuration;
                dialogue.FadeIn(duration, true, false, "#000000");
                isPreviousDialogueSkipped = false;
            }
            foreach (var take in takes)
            {
                take.Initialize(dialogueKey, parameters);
                take.CreateShots(this, dialogue);
                if (!take.IsSkippable())
                {
                    SetSkipAllButton(false);
                }
            }
            if (onEndCutscene_ != null) { onEndCutscene = onEndCutscene_; }
            new HideAllPopUpUIMessage().Dispatch();
        }

        /// <summary>
        /// Stops both coroutines and the flash, destroys the dialogue, and empties the shot queues,
        /// the kept tweens and the locks. It also resets the yield state and drops the end callback
        /// without calling it. The deferred play queue is left intact, so waiting requests survive.
        /// </summary>
        void CleanUp ()
        {
            if (processChore.IsExecuting)
                processChore.Cancel();

            if (checkPointerChore.IsExecuting)
                checkPointerChore.Cancel();

            if (FlashMessageTween != null)
            {
                FlashMessageTween.Rewind();
                FlashMessageTween.Kill();
                FlashMessageTween = null;
            }

            if (dialogue != null)
            {
                UnityEngine.Object.Destroy(dialogue.gameObject);
            }
            // The reference is cleared at once even though Unity destroys the object at the end of
            // the frame, so LockScheduling and FreeScheduling stop accepting keys immediately.
            dialogue = null;

            currentShots.Clear();
            queue.Clear();

            foreach (var t in TweenKeeper)
            {
                t.Kill();
            }

            locks.Clear();
            Yielded = false;
            yieldType = YieldType.Action;
            
            onEndCutscene = null;
            cutsceneLayer.SetActive(false);
            SetCutsceneNotchCoverActive(false);
            isAutoSkip = false;
        }

        /// <summary>
        /// The dialogue is placed first under the cutscene layer so it renders behind the other
        /// cutscene UI. Worldmap dialogues put the touch text bottom-right and the other two put it
        /// bottom-centre; every listed type re-enables skip-all, and any other type throws.
        /// </summary>
        DialogueBase CreateDialogue (CutsceneType type)
        {
            var dialogueObject = new GameObject("Dialogue");
            dialogueObject.transform.SetParent(cutsceneLayer.transform);
            dialogueObject.transform.SetAsFirstSibling();
            switch (type)
            {
                case CutsceneType.WorldmapDialogue:
                    SetSkipAllButton(true);
                    SetTouchToProceedTextTransform(false);
                    var wd = dialogueObject.AddComponent<WorldmapDialogue>();
                    wd.Initialize();
                    return wd;
                case CutsceneType.BattlefieldDialogue:
                    SetSkipAllButton(true);
                    SetTouchToProceedTextTransform(true);
                    var bd = dialogueObject.AddComponent<BattlefieldDialogue>();
                    bd.Initialize();
                    return bd;
                case CutsceneType.GeneralDialogue:
                    SetSkipAllButton(true);
                    SetTouchToProceedTextTransform(true);
                    var gd = dialogueObject.AddComponent<GeneralDialogue>();
                    gd.Initialize();
                    return gd;
                default: throw new Exception(string.Format("{0} - 존재하지 않는 타입의 컷신입니다.", type));
            }
        }

        /// <summary>
        /// Continue messages always pass through. While shots are pending, other types are deferred
        /// and replayed one at a time after the current cutscene ends.
        /// </summary>
        [Melvezo.Handler]
        void Play(PlayCutsceneMessage msg)
        {
            if (queue.Count > 0 || currentShots.Count > 0)
            {
                if (msg.Type != CutsceneType.Continue)
                {
                    nextPlayCutsceneMessage.Enqueue(msg);
                    return;
                }
            }

            Play(msg.Type, msg.DialogueKey, msg.JsonString, msg.Parameters, msg.OnComplete);
        }

        /// <summary>
        /// When not yielded, it discards the previous cutscene without calling its callback,
        /// initializes the new one and starts Process. While yielded, a non-Continue request is
        /// logged and dropped, and a Continue does nothing here because Process resumes on its own
        /// wait for the message.
        /// </summary>
        public void Play(CutsceneType type, string dialogueKey, string jsonString, string[] parameters, Action onComplete)
        {
            if (!Yielded)
            {
                CleanUp();
                Initialize(type, dialogueKey, jsonString, parameters, onComplete);
                processChore.Execute();
            }
            else if (type != CutsceneType.Continue)
            {
                Debug.LogWarning("Tried to play while yielded : " + type);
            }
        }

        /// <summary>
        /// Loops until queue is empty, showing each shot and waiting on a yield or on held locks;
        /// the end callback, the teardown and the next deferred play follow.
        /// </summary>
        IEnumerator Process ()
        {
            while (queue.Count > 0)
            {
                CutsceneShot shot = queue.Dequeue();
                if (shot.Show != null)
                {
                    shot.Show();

                    if (FlashMessageTween != null)
                    {
                        FlashMessageTween.Rewind();
                        FlashMessageTween.Kill();
                        FlashMessageTween = null;
                    }

                    var messageFlashDelay = CutsceneDataRepository.PresentationData.TouchToProceedFlashDelay;
                    var messageFlashDuration = CutsceneDataRepository.PresentationData.TouchToProceedFlashDuration;
                    // Yoyo loops needed to flash for about the configured delay; for example, a
                    // delay of 3 and a duration of 0.5 give 12 half-cycles. The int cast drops any
                    // fraction.
                    float totalloopcount = (messageFlashDelay / messageFlashDuration) * 2;

                    // The flash waits 0.5 s after an auto-skip, otherwise the larger of the
                    // configured delay and WaitTakeDuration; for example, a delay of 2 with
                    // WaitTakeDuration 5 waits 5 s.
                    float flashDelay = 0.5f;
                    if (!isAutoSkip)
                    {
                        flashDelay = Mathf.Max(messageFlashDelay, WaitTakeDuration);
                    }
                    FlashMessageTween = touchToProceedText.DOColor(Color.white, messageFlashDuration);
                    FlashMessageTween.SetEase(Ease.Linear);
                    FlashMessageTween.SetLoops((int)totalloopcount, LoopType.Yoyo);
                    FlashMessageTween.SetDelay(flashDelay);
                    FlashMessageTween.Play();

                    // Only the latest shown shot keeps a live timer; it fires AutoSkip after the
                    // flash delay plus the configured wait.
                    if (AutoContinueTimer != null)
                    {
                        AutoContinueTimer.Kill(false);
                        AutoContinueTimer = null;
                    }

                    var autoContinueWaitTime = CutsceneDataRepository.PresentationData.AutoContinueWaitTime;
                    AutoContinueTimer = DOVirtualEx.DelayedCallFix(flashDelay + autoContinueWaitTime, AutoSkip, false);
                    WaitTakeDuration = 0f;
                }
                currentShots.Enqueue(shot);
            
                // Yielded is set inside a yield shot's Show, so it is checked right after showing.
                // The flash stops, the SkipButton child is hidden and the end callback runs once,
                // which tells the caller the cutscene has paused.
                if (Yielded)
                {
                    if (FlashMessageTween != null)
                    {
                        FlashMessageTween.Rewind();
                        FlashMessageTween.Kill();
                        FlashMessageTween = null;
                    }

                    SetInputBlock(false);
                    if(onEndCutscene != null)
                    {
                        onEndCutscene();
                        onEndCutscene = null;
                    }
                    // Other PlayCutsceneMessage types are ignored while paused. A Continue adopts
                    // its OnComplete as the new end callback and shows SkipButton again.
                    while (true)
                    {
                        var result = WaitFor.Message<PlayCutsceneMessage>();
                        yield return result;
                        if (result.Msg.Type == CutsceneType.Continue)
                        {
                            Yielded = false;

                            if(result.Msg.OnComplete != null)
                            {
                                onEndCutscene = result.Msg.OnComplete;
                            }
                            SetInputBlock(true);
                            break;
                        }
                    }
                }

                // Without a held lock the loop moves on in the same pass, so only shots whose Show
                // takes a lock, such as holds, wait for a touch or a timer.
                if (locks.Count > 0)
                {
                    yield return WaitFor.Message<ContinueMessage>();
                }

                currentShots.Clear();
            }

            // After the last shot, the flash stops, the layer and notch cover hide, the callback
            // runs once and the dialogue is destroyed before the next deferred play starts.
            if (FlashMessageTween != null)
            {
                FlashMessageTween.Rewind();
                FlashMessageTween.Kill();
                FlashMessageTween = null;
            }

            cutsceneLayer.SetActive(false);
            SetCutsceneNotchCoverActive(false);

            if (onEndCutscene != null)
            {
                onEndCutscene();
                onEndCutscene = null;
            }
            
            if (dialogue != null)
            {
                UnityEngine.Object.Destroy(dialogue.gameObject);
            }

            PlayNextCutsceneMessage();
        }

        /// <summary>
        /// A press whose second raycast hit has a parent named "InfoButton" starts pointer polling
        /// instead of skipping; the release is then handled by SkipInternal.
        /// </summary>
        [Melvezo.Handler("Front UI Layer/Cutscene Skip")]
        public void Skip(MVUIInputModule.MVUIDown msg)
        {
            PointerEventData pointerData = new PointerEventData(EventSystem.current);
            pointerData.position = Input.mousePosition;
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerData, results);

            if (results.Count > 1)
            {
                if(results[1].gameObject.transform.parent.name== "InfoButton")
                {
                    checkPointerChore.Execute();
                }
            }
        }
        /// <summary>
        /// Each frame, it sends OnPointerDown when the pointer moves over the info button and
        /// OnPointerExit when it leaves, remembering the pressed button; a raycast with fewer than
        /// two hits changes nothing. It runs until SkipInternal or CleanUp cancels it.
        /// </summary>
        IEnumerator CheckPointer()
        {
            while (true)
            {
                PointerEventData pointerData = new PointerEventData(EventSystem.current);
                pointerData.position = Input.mousePosition;
                List<RaycastResult> results = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pointerData, results);

                if (results.Count > 1)
                {
                    bool isButtonRect = results[1].gameObject.transform.parent.name == "InfoButton";

                    if (clickedAboutCharacterButton == null && isButtonRect)
                    {
                        clickedAboutCharacterButton = results[1].gameObject.transform.parent.gameObject;
                        clickedAboutCharacterButton.SendMessage("OnPointerDown", pointerData);
                    }
                    else if (clickedAboutCharacterButton != null && !isButtonRect)
                    {
                        clickedAboutCharacterButton.SendMessage("OnPointerExit", pointerData);
                        clickedAboutCharacterButton = null;
                    }
                }
                yield return WaitFor.Update();
            }
        }
        /// <summary>
        /// A manual release clears the auto flag, so the next shot uses the full flash delay.
        /// </summary>
        [Melvezo.Handler("Front UI Layer/Cutscene Skip")]
        public void Skip(MVUIInputModule.MVUIUp msg)
        {
            isAutoSkip = false;
            SkipInternal();
        }

        void AutoSkip()
        {
            isAutoSkip = true;
            SkipInternal();
        }

        /// <summary>
        /// While polling, the release counts as a click on the info button (up then click), and no
        /// shot is skipped; releasing off the button does nothing. Otherwise each current shot's
        /// Skip runs over a copy, so the loop is unaffected if a Skip leads to currentShots
        /// changing.
        /// </summary>
        void SkipInternal()
        {
            if (checkPointerChore.IsExecuting)
            {
                checkPointerChore.Cancel();
                if (clickedAboutCharacterButton != null)
                {
                    PointerEventData pointerData = new PointerEventData(EventSystem.current);
                    pointerData.position = Input.mousePosition;
                    clickedAboutCharacterButton.SendMessage("OnPointerUp", pointerData);
                    clickedAboutCharacterButton.SendMessage("OnPointerClick", pointerData);
                    clickedAboutCharacterButton = null;
                }
            }
            else
            {
                foreach (CutsceneShot shot in currentShots.ToArray())
                {
                    if (shot.Skip != null) shot.Skip();
                }
            }
        }

        public void AddShot (Action showAction, Action skipAction = null)
        {
            queue.Enqueue(new CutsceneShot
            {
                Show = showAction,
                Skip = skipAction
            });
        }

        /// <summary>
        /// Show takes a lock so Process waits, and the touch's Skip frees it. The count goes 1 then
        /// 0, ContinueMessage is dispatched and the next shot shows.
        /// </summary>
        public void AddHold ()
        {
            queue.Enqueue(new CutsceneShot
            {
                Show = delegate ()
                {
                    Lock(KEY);
                },
                Skip = delegate ()
                {
                    Free(KEY);
                }
            });

        }

        /// <summary>
        /// The field is set at enqueue time, so Continue can match a yield before it shows, and
        /// again on Show. For example, after AddYield(A) then AddYield(B) the field is B until A's
        /// shot shows, then A.
        /// </summary>
        public void AddYield(YieldType YieldType)
        {
            this.yieldType = YieldType;
            queue.Enqueue(new CutsceneShot
            {
                Type = CutsceneShotType.Yield,
                Show = delegate ()
                {
                    Yielded = true;
                    yieldType = YieldType;
                }
            });
        }

        public void AddForceWin(bool noRewards = false)
        {
            if (!noRewards)
            {
                queue.Enqueue(new CutsceneShot
                {
                    Show = ForceWin
                });
            }
            else
            {
                queue.Enqueue(new CutsceneShot
                {
                    Show = ForceWinWithoutRewards
                });
            }
        }

        /// <summary>
        /// Takes a lock that this shot never frees, so Process stays after it until KEY is freed
        /// elsewhere or CleanUp clears locks. It then dispatches a won duel end built from the duel
        /// scene's data.
        /// </summary>
        private void ForceWin()
        {
            Lock(KEY);
             var module = GameSystem.FindModule<DuelSceneMainModule>();

             DuelSceneEndModule.DuelEndMessage duelEndMessage = new DuelSceneEndModule.DuelEndMessage();
             duelEndMessage.DuelType = module.Duel.DuelType;
             duelEndMessage.MyPlayerNo = module.Duel.MyPlayerNo;
             duelEndMessage.DuelSceneParameter = module.DuelSceneParameter;
             duelEndMessage.IsWin = true;
             duelEndMessage.DuelTime = module.Duel.DuelTime;
             GameSystem.Dispatch(duelEndMessage);
        }

        /// <summary>
        /// Same lock as ForceWin. Finishes the story stage with no stars earned and switches to the
        /// worldmap at that stage on success; a failure is only logged.
        /// </summary>
        private void ForceWinWithoutRewards()
        {
            Lock(KEY);
            DuelModule duelModule = GameSystem.FindModule<DuelModule>();
            var duel = duelModule.Duel;

            var stageDifficulty = SpecialMissionDataManager.GetStageDifficultyByID(duel.StageID);
            
            var storyModule = GameSystem.FindModule<StoryModule>();
            storyModule.Finish(
                        type             : duel.DuelType,
                        difficulty       : stageDifficulty,
                        stageId          : duel.StageID,
                        duelFinishRecord : duel.CreateFinishRecord(),
                        star             : new List<bool>() { false, false, false },
                        success          : delegate ()
                        {
                            MVStateModule.SwitchToWorldmap switchMsg = new MVStateModule.SwitchToWorldmap
                            {
                                InitialStageID  = duel.StageID
                            };
                            switchMsg.Dispatch();
                        },
                        fail             : delegate ()
                        {
                            Trace.Error("StoryModule.FinishStory() is Failed");
                        }
                    );
        }

        /// <summary>
        /// Toggles the cutscene layer's child named "SkipButton", which the local lookup finds
        /// separately from the skip-all button field.
        /// </summary>
        void SetInputBlock (bool enable)
        {
            var skipButton = cutsceneLayer.FindChildByName("SkipButton");
            skipButton.SetActive(enable);
        }

        void SetSkipAllButton (bool enable)
        {
            skipButton.SetActive(enable);
        }

        /// <summary>
        /// Sets the pivot to bottom-centre (0.5, 0) or bottom-right (1, 0), moves the text to the
        /// matching anchor object's world position and aligns the text to match.
        /// </summary>
        void SetTouchToProceedTextTransform(bool isBottomCenter)
        {
            if(isBottomCenter)
            {
                touchToProceedText.rectTransform.pivot = new Vector2(0.5f,0f);
                touchToProceedText.rectTransform.position = touchToProceedTextBottomCenterTransform.position;
                touchToProceedText.alignment = TextAnchor.LowerCenter;
            }
            else
            {
                touchToProceedText.rectTransform.pivot = new Vector2(1f, 0f);
                touchToProceedText.rectTransform.position = touchToProceedTextBottomRightTransform.position;
                touchToProceedText.alignment = TextAnchor.LowerRight;
            }
        }

        /// <summary>
        /// Acts only when an end callback exists, calling it before CleanUp; it does not release a
        /// deferred play.
        /// </summary>
        public void SkipAll()
        {
            if (onEndCutscene != null)
            {
                onEndCutscene();
                CleanUp();
            }
        }

        /// <summary>
        /// Ignored unless the type matches. When paused, it opens a scheduler interrupt and
        /// dispatches a Continue whose callback, run as the new end callback, closes the interrupt.
        /// When not yet paused, every pending yield shot is dropped and the other shots keep their
        /// order, so the cutscene will not stop.
        /// </summary>
        public void Continue(YieldType type)
        {
            if (yieldType != type) return;

            if (Yielded)
            {
                Scheduler.BeginInterrupt();
                new PlayCutsceneMessage
                {
                    Type        = CutsceneType.Continue,
                    JsonString  = null,
                    OnComplete  = delegate() { Scheduler.EndInterrupt(); }
                }.Dispatch();
            }
            else
            {
                Queue<CutsceneShot> remainingShots = new Queue<CutsceneShot>();
                while (queue.Count > 0)
                {
                    CutsceneShot shot = queue.Dequeue();
                    if (shot.Type != CutsceneShotType.Yield)
                    {
                        remainingShots.Enqueue(shot);
                    }
                    else
                    {
                        Debug.Log("Remove Yield Shot");
                    }
                }
                queue = remainingShots;
            }
        }

        public void AddToTweenKeeper(Tween tween)
        {
            if (tween != null)
            {
                TweenKeeper.Add(tween);
            }
        }
        private string userName = string.Empty;

        /// <summary>
        /// Caches the first non-empty name from ServerDataModule and returns an empty string until
        /// one is available.
        /// </summary>
        public string GetUserName()
        {
            if (userName.IsNullOrEmpty())
            {
                var serverDataModule = GameSystem.FindModule<ServerDataModule>();
                if (serverDataModule != null && !serverDataModule.UserName.IsNullOrEmpty())
                {
                    userName = serverDataModule.UserName;
                }
            }
            return userName;
        }
    }
}
