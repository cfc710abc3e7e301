/*
 * Plays the card level-up presentation. Setup stores a card's before and after levels and computes
 * its health and attack at both levels, along with the user's level data. StartPresentation resets
 * the view, switches to the presentation camera, runs a chore that snapshots the card at its old
 * level and then sets it to the new level, and starts the director. The Handler-tagged methods
 * receive graph-start messages as the timeline runs: they swap in the live card, tween the stats,
 * show the gains and the exp trail, then pause for a tap. EndPresentation and OnDestroy both go
 * through SafeEnd, which uses isSetup and IsPlaying to dispatch one completed or interrupted
 * event.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using UnityEngine.Timeline;
using SELRINOR.Network;
using ZenviRen.Presentation;
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using Image = UnityEngine.UI.Image;
using Text = UnityEngine.UI.Text;
using Button = UnityEngine.UI.Button;
using Outline = UnityEngine.UI.Outline;
using RawImage = UnityEngine.UI.RawImage;
using Action = System.Action;
using MoreMountains.NiceVibrations;
using EvtaRel;
using EvtaRel.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using EvtaRel.Duel;
using Melvezo;
using IxmeZa;
using Animator = UnityEngine.Animator;
using Screen = UnityEngine.Screen;

namespace ZenviRen.CardLevelUpScene
{
    public partial class CardLevelUpPresentation : MonoBehaviour
    {
        /// <summary>
        /// Set true by StartPresentation and cleared by SafeEnd before it dispatches, so a
        /// completion or interruption event goes out at most once per run.
        /// </summary>
        public bool IsPlaying { get; private set; }

        /// <summary>
        /// Init builds all the dynamic UI once and ends by deactivating this object, so nothing
        /// shows until StartPresentation calls Reset.
        /// </summary>
        private void Awake()
        {
            GameSystem.RegisterObject(this);
            Init();
        }

        private void OnDestroy()
        {
            GameSystem.UnregisterObject(this);
            // Passing false treats destruction as an abnormal end. SafeEnd dispatches an
            // interruption if Setup ran without a start, or if a run is still playing.
            SafeEnd(false);
        }

        public void StartPresentation()
        {
            // Reset must come first because it reactivates the object that Init and
            // EndPresentation deactivate. It also hides the card canvas and the top indicator
            // before the capture.
            Reset();
            SwitchCameras(true);

            // The chore uses cardData and the levels stored by Setup, so Setup must have run
            // before this call.
            var chore = Chore.Execute(CardRenderChore, beforeCardLevel, afterCardLevel);
            directorHelper.Play();
            // Rarity picks the path. Uncommon jumps straight to its section. Common waits for the
            // chore to finish, then stops the music and shows the live card and exp indicator
            // itself before playing its section. Any other rarity plays the director from the
            // start and schedules a vibration 0.5 seconds in.
            if (cardData.rarity == CardRarity.Uncommon)
            {
                directorHelper.PlaySection("Uncommon");
            }
            else if (cardData.rarity == CardRarity.Common)
            {
                chore.OnFinished += c =>
                {
                    SoundModule.StopPlaylist(0f);
                    ActivateActualCard();
                    ActivateExpIndicator();
                    directorHelper.PlaySection("Common");
                };
            }
            else
            {
                DOVirtualEx.DelayedCallFix(0.5f, () => VibrationModule.VibrateDevice(CustomAndroidVibration.Default, HapticTypes.Failure, VibrationModule.VibrationConfig.Etc));
            }

            // Clearing isSetup marks the setup as used, so a later SafeEnd(false) takes the
            // IsPlaying branch rather than the never-started branch.
            isSetup = false;
            IsPlaying = true;
        }

        /// <summary>
        /// Only stores values; nothing on screen changes. Each stat pair uses the same base value,
        /// enhance table and rarity with only the level changing, so the gains shown later come
        /// from the level difference alone.
        /// </summary>
        public void Setup(string cardName, int beforeCardLevel, int afterCardLevel, int beforeUserLevel, int beforeUserValue, int rewardExp)
        {
            // 카드 데이터 및 스탯 계산
            cardData = CardDataRepository.GetCardData(cardName);
            this.beforeCardLevel = beforeCardLevel;
            this.afterCardLevel = afterCardLevel;
            beforeHealth = DuelCalculator.GetCharacterHpByLevel(cardData.hp, CardLevelEnhanceDataRepository.EnhanceTable, beforeCardLevel, cardData.rarity);
            afterHealth = DuelCalculator.GetCharacterHpByLevel(cardData.hp, CardLevelEnhanceDataRepository.EnhanceTable, afterCardLevel, cardData.rarity);
            beforeAttack = DuelCalculator.GetCharacterAttackByLevel(cardData.atk, CardLevelEnhanceDataRepository.EnhanceTable, beforeCardLevel, cardData.rarity);
            afterAttack = DuelCalculator.GetCharacterAttackByLevel(cardData.atk, CardLevelEnhanceDataRepository.EnhanceTable, afterCardLevel, cardData.rarity);

            // 레벨 변경 데이터
            this.beforeUserLevel = beforeUserLevel;
            this.beforeUserValue = beforeUserValue;
            this.rewardExp = rewardExp;

            // Lets SafeEnd report an interruption if this object is destroyed after Setup but
            // before StartPresentation.
            isSetup = true;

        }

        private void Init()
        {
            gameCamera = Camera.main;

            // 머터리얼
            var img = dummy.GetComponent<RawImage>();
            // The material is loaded only when the current one's name differs, so a prefab that
            // already uses it skips the load.
            if (!img.material.name.Equals("CardLevelUp_creat_World"))
            {
                img.material = BundleResources.Load<Material>("Materials/CardLevelUp_creat_World");
            }

            // 원본 프리팹 로드
            var cardPrefab = BundleResources.Load<GameObject>(DETAIL_CARD_PATH);
            var indicatorPrefab = BundleResources.Load<GameObject>(UPGRADE_TOP_PATH);
            var expIndicatorPrefab = BundleResources.Load<GameObject>("Prefabs/UI/SimpleUserExpIndicator");

            // 부모 찾기
            var cardParent = cardCanvas.transform.Find("RT");

            // 카드 프리팹 동적 생성
            detailCard = Instantiate(cardPrefab, cardParent);
            detailCard.transform.name = "CARD_Detail";
            detailCard.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            // 1.5 matches the default scale of ActivateActualCard, so the live card appears at the
            // size it was built at.
            detailCard.transform.localScale = new Vector3(1.5f, 1.5f, 1f);

            // 경험치 인디케이터 동적 생성
            var uilayer = gameObject.FindChildByName("UILayer");
            var expIndicatorGo = Instantiate(expIndicatorPrefab, uilayer.transform);
            // The indicator draws above its UILayer siblings, and sorting order 250 lifts the
            // whole layer above lower canvases.
            expIndicatorGo.transform.SetAsLastSibling();
            expIndicatorGo.transform.name = "SimpleUserExpIndicator";
            expIndicatorGo.transform.localScale = new Vector3(0.55f, 0.55f, 1f);
            expIndicator = expIndicatorGo.GetComponent<ExpIndicator>();
            // Stays hidden until ActivateExpIndicator shows and fades it in.
            expIndicator.gameObject.SetActive(false);
            var canvas = uilayer.GetComponent<Canvas>();
            canvas.sortingOrder = 250;

            // 카드 상단 에니메이션 동적 생성
            upgradeTop = Instantiate(indicatorPrefab, detailCard.transform);
            upgradeTop.transform.SetAsLastSibling();
            upgradeTop.transform.name = "UpgradeTop";
            upgradeTopIndicator = upgradeTop.GetComponent<UpgradeDifferenceIndicator>();

            // 인터페이스
            attackText = detailCard.FindChild<Text>("Groups/InfoGroup/PowerText");
            healthText = detailCard.FindChild<Text>("Groups/InfoGroup/LifeText");
            inputBlock = gameObject.FindChild("Input/InputBlock").GetComponent<Button>();
            // Tapping anywhere ends the presentation, but the button stays non-interactable until
            // WaitForClick enables it.
            inputBlock.onClick.AddListener(EndPresentation);
            proceedText = gameObject.FindChild("Input/TouchToProceedText").GetComponent<Text>();

            // 백그라운드 스케일 계산
            var bg = gameObject.FindChild("CardLevelUp/BackGround/LevelUp_BG");
            // The background scales up only when the device is wider than 1440. A 2160-wide device
            // gives 2160 / 1440 = 1.5. Narrower devices keep the prefab scale. Init runs once, so
            // the multiply is applied once.
            var guideWidth = 1440f;
            var deviceWidth = ResolutionModule.DeviceWidth;
            var diffWidth = deviceWidth / guideWidth;

            if (diffWidth > 1f)
            {
                bg.transform.localScale *= diffWidth;
            }

            // 대기
            gameObject.SetActive(false);
        }

        private void Reset()
        {
            gameObject.SetActive(true);
            cardCanvas.SetActive(false);
            // ResetCardTopNumbers also hides the exp indicator, so every run starts with only the
            // director's own visuals.
            directorHelper.Reset();
            ResetCardTopNumbers();
            inputBlock.interactable = false;
            proceedText.gameObject.SetActive(false);
        }

        private void EndPresentation()
        {
            // Hides the presentation and restores the game camera before reporting success.
            gameObject.SetActive(false);
            SwitchCameras(false);

            SafeEnd(true);
        }

        /// <summary>
        /// Shared end path. A true value comes from the tap, and a false value comes from
        /// OnDestroy.
        /// </summary>
        private void SafeEnd(bool success)
        {
            // Reached only when Setup ran but StartPresentation never cleared isSetup. It
            // dispatches an interruption and returns before the cleanup below.
            if (isSetup && !success)
            {
                // 셋업 이후 카드레벨업 연출이 실행되지 않았을 때의 예외 처리 (전투 데이터 다운로드 실패 등)
                isSetup = false;
                new CardLevelUpPresentationHelper.PresentationInterrupted().Dispatch();
                return;
            }

            // EndPresentation followed later by OnDestroy calls this twice. Clearing IsPlaying
            // first keeps the second call from dispatching again.
            if (IsPlaying)
            {
                // 이벤트는 연출이 살행된적이 있을 때만 정상/비정상 상관없이 한번만 날림
                IsPlaying = false;
                if(success)
                {
                    new CardLevelUpPresentationHelper.PresentationCompleted().Dispatch();
                }
                else
                {
                    new CardLevelUpPresentationHelper.PresentationInterrupted().Dispatch();
                }
            }

            if (expIndicator != null)
            {
                expIndicator.CleanUp();
            }

            // The blink tween from WaitForClick loops forever and never finishes on its own, so it
            // is stopped here.
            if (proceedBlinkTween != null && proceedBlinkTween.IsPlaying())
            {
                proceedBlinkTween.Kill();
            }
        }

        #region Controller
        /// <summary>
        /// Swaps the captured image for the live card at the scale the message gives. float.Parse
        /// uses the current culture and throws if the Scale key is absent or not numeric.
        /// </summary>
        [Handler("DoDummySwitch")]
        private void DoDummySwitch(OnGraphStartMessage msg)
        {
            var scale = float.Parse(msg.Dictionary["Scale"]);
            ActivateActualCard(scale);
            ActivateExpIndicator();

            // The vibration is delayed 0.25 seconds, after the card swap has started.
            DOVirtualEx.DelayedCallFix(0.25f, () => VibrationModule.VibrateDevice(HapticTypes.MediumImpact, VibrationModule.VibrationConfig.Etc));
        }

        /// <summary>
        /// Both stats tween over the message's duration. When each finishes, an enlarged fading
        /// copy of its text is spawned using the message's Scale.
        /// </summary>
        [Handler("DoNumberAnimation")]
        private void DoNumberAnimation(OnGraphStartMessage msg)
        {
            AnimateNumber(healthText, beforeHealth, afterHealth, msg.Duration, () =>
            {
                EnlargeText(healthText.gameObject, float.Parse(msg.Dictionary["Scale"]), 0.5f);
            });
            AnimateNumber(attackText, beforeAttack, afterAttack, msg.Duration, () =>
            {
                EnlargeText(attackText.gameObject, float.Parse(msg.Dictionary["Scale"]), 0.5f);
            });
        }

        [Handler("DoCardTopAppear")]
        private void DoCardTopAppear(OnGraphStartMessage msg)
        {
            // Event cards show only the exp reward in the top indicator. Other cards also show
            // their attack and health gains.
            var isActionCard = cardData.cardType == CardType.EventCard;
            var posX = float.Parse(msg.Dictionary["Position X"]);
            var posY = float.Parse(msg.Dictionary["Position Y"]);

            // The message supplies the indicator's anchored position, so the timeline controls
            // where it appears on the card.
            upgradeTop.GetComponent<RectTransform>().anchoredPosition = new Vector2(posX, posY);
            AnimateCardTop(isActionCard);
        }

        [Handler("OnCardLevelUpComplete")]
        private void OnCardLevelUpComplete(OnGraphStartMessage msg)
        {
            // The presentation holds here until the player taps the input block.
            WaitForClick();
        }
        #endregion

        #region Primitive Effects
        /// <summary>
        /// The active camera is switched off before the other is switched on, so both are never
        /// enabled together. The modal canvas uses overlay mode while the presentation camera is
        /// active and returns to screen-space-camera mode afterward.
        /// </summary>
        private void SwitchCameras(bool usePresentationCamera)
        {
            if (cam == null || gameCamera == null)
            {
                Debug.LogError("Camera initialization failed");
                return;
            }

            var modal = GameSystem.FindModule<ModalModule>();
            if (usePresentationCamera)
            {
                cam.SetActive(false);
                gameCamera.gameObject.SetActive(false);
                cam.SetActive(true);
                modal.ChangeCanvasMode(RenderMode.ScreenSpaceOverlay);
            }
            else
            {
                gameCamera.SetActive(false);
                cam.SetActive(false);
                gameCamera.SetActive(true);
                modal.ChangeCanvasMode(RenderMode.ScreenSpaceCamera);
            }
        }

        /// <summary>
        /// Runs as a coroutine. It renders the card at fromLevel into the dummy image, then leaves
        /// the live card set to toLevel and hidden until it is activated.
        /// </summary>
        private IEnumerator CardRenderChore(int fromLevel, int toLevel)
        {
            // 카드 구성
            var cardView = detailCard.GetComponent<CardViewLayout>();
            cardCanvas.SetActive(true);
            cardView.Set(cardData, fromLevel);
            // Waits one update so the card's components initialise after Set before its children
            // are toggled.
            yield return WaitFor.Update();

            // 한 프레임 이후 스크립트들이 초기화되면 비활성화 해줄 예정
            var borderLight = detailCard.FindChildByName("BorderLight");
            var bottomCover = detailCard.FindChildByName("BottomCover");
            var fxRoot = detailCard.FindChildByName("FxRoot");
            var shadow = detailCard.FindChildByName("Shadow");

            // FxRoot, Shadow는 그림자가 많이 깔릴 수 있기에 보이지 않는 레벨에서 캡쳐를 진행함
            fxRoot.SetActive(false);
            shadow.SetActive(false);

            // 캡쳐
            var graphic = dummy.GetComponent<GraphicRenderTexture>();
            // Capturing the card's parent rather than the card includes everything under RT in the
            // snapshot.
            graphic.Target = (RectTransform)detailCard.transform.parent;
            graphic.RenderNow();

            // 비활성화된 FxRoot와 Shadow의 Target을 다시 활성화
            borderLight.SetActive(true);
            bottomCover.SetActive(true);
            fxRoot.SetActive(true);
            shadow.SetActive(true);

            // 출력결과물 갱신
            cardView.Set(cardData, toLevel);
            healthText.CheckDefaultFont().text = afterHealth.ToString();
            attackText.CheckDefaultFont().text = afterAttack.ToString();

            // 카드 비활성화
            cardCanvas.SetActive(false);
        }

        /// <summary>
        /// The default of 1.5 matches the scale set in Init. DoDummySwitch passes the timeline's
        /// scale instead.
        /// </summary>
        private void ActivateActualCard(float scale = 1.5f)
        {
            cardCanvas.SetActive(true);
            detailCard.transform.localScale = new Vector3(scale, scale, 1f);
        }

        private void ActivateExpIndicator()
        {
            var server = GameSystem.FindModule<ServerDataModule>();
            var userName = server.UserName;
            var levelData = LevelTableData.GetLevelTableData();
            var requireExp = 0;
            // At max level, the requirement is the ExtraExp constant. Otherwise levelTable is
            // indexed by beforeUserLevel; for example, level 3 reads levelTable[3].requiredExp.
            if (beforeUserLevel == levelData.MaxUserLevel)
            {
                requireExp = CommonConstants["ExtraExp"];
            }
            else
            {
                requireExp = levelData.levelTable[beforeUserLevel].requiredExp;
            }

            expIndicator.gameObject.SetActive(true);
            var cg = expIndicator.GetComponent<CanvasGroup>();
            expIndicator.Initialize(userName, beforeUserLevel, beforeUserValue, requireExp, levelData.MaxUserLevel);
            // Alpha is zeroed after Initialize, then faded to 1 over 0.8 seconds.
            cg.alpha = 0f;
            cg.DOFade(1f, 0.8f);
        }

        /// <summary>
        /// Tweens an integer linearly from fromNum to toNum and writes it into the text each
        /// update. Layout settings are saved and then overridden during the tween, and restored on
        /// completion before onComplete runs.
        /// </summary>
        private void AnimateNumber(Text text, int fromNum, int toNum, float duration, Action onComplete = null)
        {
            var currentNum = fromNum;
            var bestFit = text.resizeTextForBestFit;
            var overFlow = text.horizontalOverflow;

            // Defaults to true but is only used when a size adjuster exists.
            var adjusterCache = true;
            var sizeAdjuster = text.GetComponent<ContentSizeAdjuster>();
            if (sizeAdjuster != null)
            {
                adjusterCache = sizeAdjuster.enabled;
                sizeAdjuster.enabled = false;
            }

            // Turning off best fit and allowing overflow stops the font size from changing as the
            // digits change; both settings are restored on completion.
            text.resizeTextForBestFit = false;
            text.horizontalOverflow = HorizontalWrapMode.Overflow;

            var beforeNum = fromNum;
            var sequence = DOTween.Sequence()
                        .Append(DOTween.To(() => currentNum, x => currentNum = x, toNum, duration).SetEase(Ease.Linear));
            sequence.OnUpdate(() =>
            {
                // The adjuster is enabled only on an update where the digit count grew since the
                // previous update. For example, 99 to 100 goes from 2 to 3 digits, enabling it for
                // that update; on the next update with no growth it is disabled again.
                if (GetNumberOfDigits(currentNum) > GetNumberOfDigits(beforeNum))
                {
                    if (sizeAdjuster != null)
                    {
                        sizeAdjuster.enabled = true;
                    }
                }
                else
                {
                    if (sizeAdjuster != null)
                    {
                        sizeAdjuster.enabled = false;
                    }
                }
                text.CheckDefaultFont().text = currentNum.ToString();
                beforeNum = currentNum;
            });
            sequence.OnComplete(() =>
            {
                text.resizeTextForBestFit = bestFit;
                text.horizontalOverflow = overFlow;
                if (sizeAdjuster != null)
                {
                    sizeAdjuster.enabled = adjusterCache;
                }
                if (onComplete != null)
                {
                    onComplete();
                }
            });
            Holder.Add(sequence);
        }

        /// <summary>
        /// Clones the text as its own child and scales the clone up while fading it. The clone is
        /// deactivated when the fade ends.
        /// </summary>
        private void EnlargeText(GameObject original, float scale, float duration, Action onComplete = null)
        {
            var enlarge = Object.Instantiate(original, original.transform);
            enlarge.transform.name = "EnlargeEffect";

            var relativeLayout = enlarge.GetComponent<RelativeLayout>();
            if (relativeLayout != null)
            {// 딜레이 유발 하므로 제거
                relativeLayout.enabled = false;
                Destroy(relativeLayout);
            }
            // Removes the children copied from the original, so only the text itself grows.
            enlarge.transform.ClearChildren();

            var rect = enlarge.GetComponent<RectTransform>();
            // A centred pivot and anchors make the clone grow from the middle of the original
            // text.
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.anchorMin = new Vector2(0.5f, 0.5f);
            rect.anchorMax = new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = Vector2.zero;

            var sequence = DOTween.Sequence()
                            .Append(enlarge.transform.DOScale(new Vector3(scale, scale, 1f), duration));
            // Inserting at time 0 runs the fade in parallel with the scale over the same duration.
            sequence.Insert(0f, enlarge.GetComponent<Text>().DOFade(0.1f, duration).OnComplete(() => enlarge.SetActive(false)));

            if (onComplete != null)
            {
                sequence.OnComplete(() => onComplete());
            }

            Holder.Add(sequence);
        }

        /// <summary>
        /// Shows all three text groups, resets their alpha and hides the indicator, so
        /// AnimateCardTop starts from a known state.
        /// </summary>
        private void ResetCardTopNumbers()
        {
            upgradeTopIndicator.ControlSingleTextGroup("LeftText", true);
            upgradeTopIndicator.ControlSingleTextGroup("CenterText", true);
            upgradeTopIndicator.ControlSingleTextGroup("RightText", true);
            upgradeTopIndicator.ResetCanvasGroupAlpha();

            upgradeTop.SetActive(false);

            expIndicator.gameObject.SetActive(false);
        }

        private void AnimateCardTop(bool isActionCard)
        {
            // 상단 애니 및 인디케이터 활성화
            upgradeTop.SetActive(true);

            if (isActionCard)
            {
                // Only the centre group is used for event cards, and it shows the exp reward.
                upgradeTopIndicator.ControlSingleTextGroup("LeftText", false);
                upgradeTopIndicator.PlaySingleTextGroupAppear("CenterText", rewardExp, "exp", Color.white, true);
                upgradeTopIndicator.ControlSingleTextGroup("RightText", false);

                // The trail runs from the reward text to the exp indicator's TrailEndPivot. The
                // exp bar animates only when the trail's callback fires.
                var rewardText = upgradeTopIndicator.GetChild("CenterText");
                upgradeTopIndicator.PlayTrailEffect(expIndicator.transform.parent,
                                                    rewardText.transform.position,
                                                    expIndicator.TrailEndPivot.transform.position, () =>
                                                    {
                                                        PlayExpBarAnimation();
                                                    });
            }
            else
            {
                Color attackColor, healthColor;
                ColorUtility.TryParseHtmlString("#FFCC00FF", out attackColor);
                ColorUtility.TryParseHtmlString("#F63410FF", out healthColor);

                // Shows gains, not totals. For example, attack going from 120 to 150 displays 30.
                upgradeTopIndicator.PlaySingleTextGroupAppear("LeftText", afterAttack - beforeAttack, "atk", attackColor);
                upgradeTopIndicator.PlaySingleTextGroupAppear("CenterText", afterHealth - beforeHealth, "hp", healthColor);
                upgradeTopIndicator.PlaySingleTextGroupAppear("RightText", rewardExp, "exp", Color.white, true);

                var rewardText = upgradeTopIndicator.GetChild("RightText");
                upgradeTopIndicator.PlayTrailEffect(expIndicator.transform.parent,
                                                    rewardText.transform.position,
                                                    expIndicator.TrailEndPivot.transform.position, () =>
                                                    {
                                                        PlayExpBarAnimation();
                                                    });
            }

            // 유저 레벨업시 팝업 표시
            var levelUpArgs = new LevelUpPopupMessage
            {
                UseTopmostLayer = true
            };
            // Dispatched on every call, whatever the card type, right after the trail starts.
            levelUpArgs.Dispatch();
        }

        /// <summary>
        /// Reads the user's current level and exp from UserLevelDataModule. The indicator was
        /// initialised with the before values and now receives the current ones.
        /// </summary>
        private void PlayExpBarAnimation()
        {
            var server = GameSystem.FindModule<ServerDataModule>();
            var userLevelModule = GameSystem.FindModule<UserLevelDataModule>();

            var userLevel = userLevelModule.Level;
            var userExp = userLevelModule.Exp;
            var levelData = LevelTableData.GetLevelTableData();
            if (userLevel == levelData.MaxUserLevel)
            {
                var needExpInfinite = CommonConstants["ExtraExp"];
                var progressExp = 0;
                var progressKey = "ExtraExp";
                // At max level, progress comes from the ExtraExp reward row, and falls back to 0
                // when there is no row.
                var reward = server.User.ProgressRewardRow.ReadByKey(progressKey);
                if (reward != null)
                {
                    progressExp = reward.progress;
                }
                else
                {
                    progressExp = 0;
                }

                expIndicator.PlayIncreaseAnimation(userLevel, progressExp, needExpInfinite);
            }
            else
            {
                var needExp = levelData.levelTable[userLevel].requiredExp;
                expIndicator.PlayIncreaseAnimation(userLevel, userExp, needExp);
            }
        }        

        /// <summary>
        /// Caps at 4, so 12345 returns 4 and any negative number returns 0. Beyond four digits,
        /// growth no longer enables the adjuster in AnimateNumber.
        /// </summary>
        private int GetNumberOfDigits(int num)
        {
            if (num >= 1000) { return 4; }
            if (num >= 100) { return 3; }
            if (num >= 10) { return 2; }
            if (num >= 0) { return 1; }
            return 0;
        }

        private void WaitForClick()
        {
            // Pausing the director holds the timeline on its last frame while the player reads the
            // result.
            directorHelper.Pause();

            inputBlock.interactable = true;
            proceedText.gameObject.SetActive(true);
            proceedText.color = proceedText.color.OverrideAlpha(0f);
            // Loops forever: fades in over 0.8 seconds, then back out, until SafeEnd kills it.
            proceedBlinkTween = proceedText.DOFade(1f, 0.8f).SetLoops(-1, LoopType.Yoyo);
        }
        #endregion
    }
}
