/*
 * Represents one cell of the duel battlefield: it works out its grid position from an index and
 * the viewing player, then drives the cell's look by handing enum names to StateSelector_V3
 * components for back, glow, arrow, rarity and recommendation states. It also shows resource
 * shards with glow and discover effects, a loot present box, a radar sweep that later dispatches a
 * SetResourceMessage, and a speech bubble run by a DOTween sequence. Initialize must run before
 * the state setters, because it fetches the selectors and damage text and builds the speech bubble
 * holder. The static Link and Unlink helpers set or clear the slot's Character or Notice and that
 * object's Slot together.
 */
using ZenviRen.Cutscene;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.UI.StateSelector;
using EvtaRel;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Sound;
using ZenviRen.CommonTools;
using Duel = EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public partial class Slot : MonoBehaviour
    {
        /// <summary>
        /// Checks images 1 and 2 in that order and returns the first active one; if neither is
        /// active it returns image 3 whether or not that one is active.
        /// </summary>
        private Image currentResourceImage
        {
            get
            {
                if (resourcesImage1.GetActiveSelf()) return resourcesImage1;
                if (resourcesImage2.GetActiveSelf()) return resourcesImage2;

                return resourcesImage3;
            }
        }

        public PlayerNo PlayerNo { get; private set; }
        /// <summary>
        /// Read through SlotEnum.GetIndex, so it follows SlotEnum, which Initialize assigns.
        /// </summary>
        public int Index { get { return SlotEnum.GetIndex(); } }
        public SlotEnum SlotEnum { get; private set; }
        public int Column { get; private set; }
        public int Row { get; private set; }

        /// <summary>
        /// Always in Player1 orientation, unlike Column and Row, which are mirrored for the other
        /// player.
        /// </summary>
        public int PresentationColumn { get; private set; }
        public int PresentationRow { get; private set; }

        public Character Character { get; set; }
        public Notice Notice { get; set; }
        public bool IsVisible { get; private set; }
        public bool ReadyForSweep { get; set; }
        /// <summary>
        /// Captured once in Initialize from the local y position.
        /// </summary>
        public float YPosition { get; private set; }

        public Transform Back
        {
            get { return back; }
        }

        public int ShardCount
        {
            get { return shardCount; }
        }
        
        private void Awake()
        {
            GameSystem.RegisterObject(this);
        }

        /// <summary>
        /// Column is index modulo the battlefield column count. For Player1, Row is index divided
        /// by that count; for the other player the row is mirrored. With 4 columns and 4 rows,
        /// index 5 gives Column 1, Row 1 for Player1, and Row 4 - (1 + 1) = 2 otherwise, so
        /// SlotEnum becomes 2 * 4 + 1 = 9.
        /// </summary>
        public void Initialize(int index, PlayerNo myPlayerNo, bool isSlotMode = false)
        {
            YPosition = transform.localPosition.y;

            Column = index % Duel.Battlefield.Column;
            //myPlayerNo가 0이면 Player1
            if (myPlayerNo == PlayerNo.Player1)
            {
                Row = index / Duel.Battlefield.Column;
            }
            else
            {
                // isSlotMode takes SlotRow instead of Row as the height that the mirroring
                // subtracts from.
                var row = (isSlotMode == false) ? Duel.Battlefield.Row : Duel.Battlefield.SlotRow;
                Row = row - (1 + (index / Duel.Battlefield.Column));
            }

            //발표용은 항상 Player1 기준으로만 세팅
            PresentationColumn = index % Duel.Battlefield.Column;
            PresentationRow = index / Duel.Battlefield.Column;

            // Built row-major from the possibly mirrored Row, so the same index maps to different
            // SlotEnum values depending on the viewing player.
            SlotEnum = (SlotEnum)((Row * Duel.Battlefield.Column) + Column);

            IsVisible = true;

            glowState = GlowState.NoGlow;
            arrowState = ArrowState.NoArrow;

            // Only an empty slot is reset to neutral. backState is assigned directly here, so the
            // selector is not switched by this step.
            if (Character == null)
            {
                backState = BackState.Nautral;
                PlayerNo = PlayerNo.Neutral;
            }

            // The state setters call these selectors and damageText, so they require Initialize to
            // have run first.
            stateSelector = gameObject.GetComponent<StateSelector_V3>();
            damageText = gameObject.FindChild<Text>("DamageText");
            arrowStateSelector = gameObject.FindChildByName("ArrowGroup").GetComponent<StateSelector_V3>();
            rarityStateSelector = gameObject.FindChildByName("Border_Character").GetComponent<StateSelector_V3>();

            InitializeHolder();
        }

        /// <summary>
        /// Toggles every direct child, restarts the resource discover timeline (Reset, then Play
        /// only when enabling) and fades the loot CanvasGroup to 0 or 1. The fade tween is kept in
        /// Holder. IsVisible then gates SetBackState and SetBroken.
        /// </summary>
        public void SetVisible(bool enable)
        {
            for (int i = 0; i < transform.childCount; i++)
                transform.GetChild(i).SetActive(enable);

            if (resourceGlowTimeline != null)
            {
                resourceGlowTimeline.SetActive(enable);
                resourceGlowTimeline.Reset();
                if (enable) resourceGlowTimeline.Play();
            }

            if (loot != null)
            {
                var fadeDuration = PresentationTimingConstants.BattlefieldAppearDuration;
                var canvasGroup = loot.GetOrAddComponent<CanvasGroup>();
                Holder.Add(canvasGroup.DOFade(enable == false ? 0f : 1f, fadeDuration));
            }

            IsVisible = enable;
        }

        public bool IsBackState(BackState bState)
        {
            return backState == bState;
        }

        /// <summary>
        /// An unchanged state returns at once, so PlayerNo is not updated either. While invisible,
        /// the new state is stored but the selector is left as it was until a later change.
        /// </summary>
        private void SetBackState(PlayerNo pNo, BackState bState)
        {
            if (backState == bState)
                return;

            PlayerNo = pNo;
            backState = bState;
            if (IsVisible == false)
                return;

            stateSelector.Set(bState.ToString());
        }

        /// <summary>
        /// Does nothing while the slot is invisible. Breaking sets backState straight to Broken, so
        /// PlayerNo keeps its value, and plays the destroy sound on the lane of the slot's
        /// position. Unbreaking rebuilds the back from the character's owner, with isMine when that
        /// owner equals MyPlayer, or goes neutral when the slot is empty; because the state was
        /// Broken, SetBackState's same-state check does not skip this.
        /// </summary>
        public void SetBroken(PlayerNo MyPlayer, bool value)
        {
            if (!IsVisible) return;

            isBroken = value;
            if (value)
            {
                backState = BackState.Broken;
                stateSelector.Set(backState.ToString());
                
                var soundModule = GameSystem.FindModule<SoundModule>();
                var lane = SoundModule.CalculateLaneByPosition(transform.position);
                soundModule.PlaySoundByLaneAndForget("Bf_Combat_Slot_Destroy", lane);
            }
            else
            {
                if (Character != null)
                {
                    DetermineBackState(Character.Card.Owner, 
                        Character.Card.Owner == MyPlayer);
                }
                else
                {
                    DetermineBackState(PlayerNo.Neutral);
                }
            }
        }

        /// <summary>
        /// Visuals are rebuilt when nothing is presented yet or when the count changed. Already
        /// presenting 2 and called with 2 changes nothing on screen; called with 3, it rebuilds.
        /// shardCount is stored in every case.
        /// </summary>
        public void SetResources(int count, bool isSpikeBroken)
        {
            bool isPresentation = this.isPresented;
            var prevCount = shardCount;

            if ((isPresentation == false) || (prevCount != count))
            {
                // A broken spike keeps the back selector from switching to Resources.
                if (isSpikeBroken == false)
                {
                    stateSelector.Set(BackState.Resources.ToString());
                }

                var resourceGroup = gameObject.FindChildByName("ResourcesGroup");

                var resourceText = resourceGroup.FindChildByName<Text>("ResourcesText");
                var textFont = resourceText.CheckDefaultFont();
                textFont.text = "+" + count.ToString();

                var resourceStateSelector = resourceGroup.GetComponent<StateSelector_V3>();
                // The resource group's selector is keyed by the count itself, and
                // currentResourceImage is read only after this switch.
                resourceStateSelector.Set(count.ToString());

                if(resourceGlow == null)
                {
                    // The glow is created once and then reused; only its sprite is synced each
                    // time.
                    resourceGlow = "Prefabs/FX/Fx_Duel_SlotResource_Glow".PlayOnce(currentResourceImage.transform);
                }

                resourceGlow.GetComponent<Image>().sprite = currentResourceImage.sprite;

                // Any previous discover timeline is released before the new one replaces the
                // reference.
                RemoveResourceGlow();
                resourceGlowTimeline = "Prefabs/FX/Fx_Duel_SlotResource_Discover".PlayOnce();
                resourceGlowTimeline.transform.position = transform.position;

                // Below normal graphics quality, the discover effect is spawned but kept inactive.
                if (GraphicsConfig.BelowNormalQuality == true)
                {
                    resourceGlowTimeline.gameObject.SetActive(false);
                }

                isPresented = true;                
            }

            shardCount = count;
        }

        /// <summary>
        /// A timeline that is active and not yet complete is played on rather than destroyed. The
        /// reference is cleared in every case, so this slot no longer tracks it.
        /// </summary>
        private void RemoveResourceGlow()
        {
            if (resourceGlowTimeline == null)
            {
                return;
            }

            var isCompleted = resourceGlowTimeline.IsComplete();
            var isActivated = resourceGlowTimeline.GetActiveSelf();

            if (isCompleted == false && isActivated == true)
            {
                resourceGlowTimeline.Play();
            }

            resourceGlowTimeline = null;
        }

        /// <summary>
        /// Same checks as RemoveResourceGlow, but an active, unfinished timeline has its GameObject
        /// destroyed instead.
        /// </summary>
        private void RemoveResourceGlowImmediately()
        {
            if (resourceGlowTimeline == null)
            {
                return;
            }

            var isCompleted = resourceGlowTimeline.IsComplete();
            var isActivated = resourceGlowTimeline.GetActiveSelf();

            if (isCompleted == false && isActivated == true)
            {
                resourceGlowTimeline.gameObject.Destroy();
            }

            resourceGlowTimeline = null;
        }

        /// <summary>
        /// 자원 사용시에 정리
        /// </summary>
        public void ConsumeResources(bool isSpikeBroken)
        {
            // Takes exactly the RemoveResources path.
            RemoveResources(isSpikeBroken);
        }

        /// <summary>
        /// 자원의 등장이 취소될 때
        /// </summary>
        public void RemoveResources(bool isSpikeBroken)
        {
            // The back reverts to Nautral only for an empty slot with an intact spike; otherwise
            // the selector is left untouched.
            if (Character == null && isSpikeBroken == false)
            {
                stateSelector.Set(BackState.Nautral.ToString());
            }

            RemoveResourceGlow();
            // Clearing this lets the next SetResources present again even with an unchanged count.
            isPresented = false;
        }

        /// <summary>
        /// 자원이 파괴될 때(SmashTemptations, Atone)
        /// </summary>
        public void DestroyResources(bool isSpikeBroken)
        {
            if (Character == null && isSpikeBroken == false)
            {
                stateSelector.Set(BackState.Nautral.ToString());
            }

            RemoveResourceGlowImmediately();
            // The break effect spawns under the slot and is then moved under the object named
            // Root. SetParent keeps world position by default, so the effect stays where it
            // appeared but no longer follows the slot's transform.
            EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_SlotResource_Break", transform, true, effect =>
            {
                var root = GameObjectEx.Find<Transform>("Root");
                effect.transform.SetParent(root);
            }, null, false);

            isPresented = false;
        }

        /// <summary>
        /// Replacing loot destroys the old box first. The new box's completion callback destroys it
        /// and clears the field, which is how RemoveLoot's Play ends it.
        /// </summary>
        public void SetLoot(string lootId, int lootItemCount)
        {
            //덮어쓰기면 지우고 만든다
            if (loot != null)
                Object.Destroy(loot.gameObject);

            var layer = GameObjectEx.Find<Transform>("Root/Battlefield/CharacterLayer");
            loot = "Prefabs/FX/Fx_Duel_Happyholiday_PresentBox".PlayOnce(transform.position, Quaternion.identity, null, () =>
            {
                Object.Destroy(loot.gameObject);
                loot = null;
            }, false);

            // Moved into the character layer while keeping its world position.
            loot.transform.SetParent(layer, true);

            var cam = GameObjectEx.Find<Camera>("GameCamera");

            var imageTransform = loot.transform.FindChildByName<Image>("Image");
            var size = imageTransform.rectTransform.GetWorldSize();
            var slotSize = GetSize();

            // Rot is turned to face along the camera's forward with the camera's up, raised by
            // half the image height and pushed a tenth of that height along its own z. It is then
            // shifted in world space by slot width / 20 in x and -slot height / 5 in z; a 2 x 1
            // slot sprite gives shifts of 0.1 and -0.2.
            var rot = loot.transform.FindChildByName("Rot");

            // 선물 위치 보정
            rot.LookAt(rot.position + cam.transform.forward, cam.transform.up);
            rot.Translate(0, size.y * 0.5f, size.y / 10f);
            rot.transform.Translate(new Vector3(slotSize.x / 20f, 0, -slotSize.y / 5), Space.World);
        }

        /// <summary>
        /// Spawns a glow at Rot's pose and reparents it to the loot's parent, so it is not a child
        /// of the box that the completion callback destroys, then plays the box.
        /// </summary>
        public void RemoveLoot(string lootId, int lootItemCount)
        {
            if (loot != null)
            {
                var rot = loot.transform.FindChildByName("Rot");
                var effect = EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Happyholiday_PresentBox_Glow", rot.position, rot.rotation, true, null, null);
                effect.transform.SetParent(loot.transform.parent, true);
                loot.Play();
            }
        }

        public void SetCannotTargetWhenRecruit(bool isMyTeam, bool force = false)
        {
            // Picks the declined-target glow from the team flag: the enemy variant when isMyTeam
            // is false, the my-team variant otherwise.
            SetGlowState(isMyTeam == false ? GlowState.DeclinedTargetEnemyTeam : GlowState.DeclinedTargetMyTeam, force);
        }

        /// <summary>
        /// 글로우가 활성화 되었을 때 글로우 상태를 설정한다.
        /// </summary>
        public void SetGlowState(GlowState gState, bool force = false)
        {
            // force re-sends the same state to the selector. This one stateSelector also receives
            // BackState, RecommendationState and Resources names, so whichever is set last is what
            // shows.
            if (glowState == gState && force == false)
                return;

            glowState = gState;
            stateSelector.Set(gState.ToString());

            // Going to NoGlow also hides the character's combat info and clears the arrow.
            if (glowState == GlowState.NoGlow)
            {
                if (Character != null)
                {
                    Character.DisableCombatInfo();
                }

                SetArrowState(ArrowState.NoArrow);
            }
        }

        /// <summary>
        /// 글로우가 활성화 되었을 때 화살표 상태를 설정한다.
        /// </summary>
        public void SetArrowState(ArrowState aState)
        {
            if (arrowState == aState)
                return;

            arrowState = aState;
            arrowStateSelector.Set(aState.ToString());
        }

        /// <summary>
        /// Not cached, so every call hits the selector.
        /// </summary>
        public void SetRarityState(CardRarity rarity)
        {
            rarityStateSelector.Set(rarity.ToString());
        }

        /// <summary>
        /// 추천 상태를 설정한다.
        /// </summary>
        public void SetRecommendationState(RecommendationState rState)
        {
            // Cached separately from glowState even though both drive the same selector.
            if (recommendationState == rState)
                return;

            recommendationState = rState;
            stateSelector.Set(rState.ToString());
        }

        public void SetRecomendDamage(int damage)
        {
            var damageTextFont = damageText.CheckDefaultFont();
            damageTextFont.text = damage.ToString();
        }

        /// <summary>
        /// 타겟 슬롯의 방향에 따라 화살표 상태를 정한다.
        /// </summary>
        /// <param name="centerSlotEnum">중심이 되는 슬롯Enum</param>
        /// <param name="targetSlotEnum">타겟 슬롯의 Enum</param>
        /// <param name="myPlayerNoIsOne">My플레이어 넘버가 1인지(반전 여부)</param>
        public void SetArrowState(SlotEnum centerSlotEnum, SlotEnum targetSlotEnum, bool myPlayerNoIsOne)
        {
            var differenceLane = targetSlotEnum.GetLane() - centerSlotEnum.GetLane();
            var differenceLine = targetSlotEnum.GetLine() - centerSlotEnum.GetLine();

            if (myPlayerNoIsOne == false)
                differenceLine = -differenceLine;

            if (arrowEnumDictionary.Contains(differenceLane, differenceLine))
            {
                ArrowState arrowState;
                arrowEnumDictionary.TryGetValue(differenceLane, differenceLine, out arrowState);
                SetArrowState(arrowState);
            }
            else
            {
                SetArrowState(ArrowState.NoArrow);
            }
        }

        #region Is-If Method
        public bool IsState(BackState backState)
        {
            return this.backState == backState;
        }

        public bool IsState(GlowState glowState)
        {
            return this.glowState == glowState;
        }

        public bool IsState(ArrowState arrowState)
        {
            return this.arrowState == arrowState;
        }
        #endregion

        #region Temp Function

        /// <summary>
        /// Back의 상태를 PlayerNo로부터 계산한다.
        /// </summary>
        public void DetermineBackState(PlayerNo playerNo, bool isMine = false, bool isMatched = false)
        {
            switch (playerNo)
            {
                case PlayerNo.Neutral:
                    {
                        SetBackState(playerNo, BackState.Nautral);
                        break;
                    }
                case PlayerNo.Unoccupied:
                    {
                        SetBackState(playerNo, BackState.Unoccupied_Single);
                        break;
                    }
                case PlayerNo.Player1:
                case PlayerNo.Player2:
                    {
                        BackState bState;

                        if (isMatched == true)
                        {
                            bState = (isMine == false) ? BackState.Opposite_Match : BackState.Mine_Match;
                        }
                        else
                        {
                            bState = (isMine == false) ? BackState.Opposite : BackState.Mine;
                        }

                        SetBackState(playerNo, bState);
                        break;
                    }

                default:
                    {
                        Debug.LogError("알 수 없는 PlayerNo입니다.");
                        break;
                    }
            }
        }
        #endregion

        private static readonly string BORDER_RADAR_NAME = "Prefabs/FX/Fx_Duel_BorderRader";
        private static readonly string SLOT_RADAR_NAME = "Prefabs/FX/Fx_Duel_SlotRader";
        /// <summary>
        /// Appended to both radar effect paths when the slot is not the player's.
        /// </summary>
        private static readonly string INVERT_NAME = "_Invert";

        /// <summary>
        /// 슬롯 - 이터레이션 위치에 레이더 이펙트 소환
        /// </summary>
        /// <param name="isMine"> 선공 유저인지? </param>
        public void ShowRadar(bool isMine, int resource)
        {
            var showResourceDelay = PresentationDataRepository.Data.BattlefieldRadar.ShowResourceDelay;

            var borderEffect = (BORDER_RADAR_NAME + (isMine == false ? INVERT_NAME : string.Empty)).PlayOnce(back);
            if (borderEffect == null)
                return;

            var slotEffect = (SLOT_RADAR_NAME + (isMine == false ? INVERT_NAME : string.Empty)).PlayOnce(back);
            if (slotEffect == null)
                return;

            var borderIndex = borderGroup.GetSiblingIndex();
            borderEffect.transform.SetSiblingIndex(borderIndex + 1);
            slotEffect.transform.SetSiblingIndex(borderIndex);

            var borderEffectImage = borderEffect.GetComponent<Image>();
            var slotEffectImage = slotEffect.GetComponent<Image>();

            if (isBroken == true)
            {
                borderEffectImage.sprite = brokenBorder.sprite;
            }
            else
            {
                borderEffectImage.sprite = normalBorder.sprite;
            }

            var myColor = PresentationDataRepository.Data.BattlefieldRadar.MyColor;
            var opponentColor = PresentationDataRepository.Data.BattlefieldRadar.OpponentColor;

            borderEffectImage.color = isMine == false ? opponentColor : myColor;
            slotEffectImage.color = isMine == false ? opponentColor : myColor;

            var msg = new BattlefieldModule.SetResourceMessage();
            msg.Slot = this;
            msg.Resource = resource;

            msg.DelayedDispatch(showResourceDelay);

            borderEffect.Play();
            slotEffect.Play();
        }

        /// <summary>
        /// True from Speak until the disappear callback runs or ForceSpeakEnd clears it.
        /// </summary>
        public bool IsSpeaking { get; private set; }

        /// <summary>
        /// Created once and reparented to the slot at zero local position, with the configured
        /// scale and rotation. Its Canvas overrides sorting so the bubble uses defaultSortingOrder
        /// on its own.
        /// </summary>
        private void InitializeHolder()
        {
            if (speechBubbleHolder == null)
            {
                speechBubbleHolder = new GameObject("SpeechBubbleHolder");
            }

            speechBubbleHolder.GetOrAddComponent<RectTransform>();
            speechBubbleHolder.transform.SetParent(base.gameObject.transform);
            speechBubbleHolder.transform.localPosition = Vector3.zero;
            speechBubbleHolder.transform.localScale = speechBubbleHolderScale;
            speechBubbleHolder.transform.localRotation = Quaternion.Euler(speechBubbleHolderRotation);

            var holderCanvas = speechBubbleHolder.GetOrAddComponent<Canvas>();
            holderCanvas.overrideSorting = true;
            holderCanvas.sortingOrder = defaultSortingOrder;
        }

        /// <summary>
        /// The prefab is loaded and instantiated once. Lanes 0 and 1 put the bubble on the right,
        /// other lanes on the left, and it stays hidden until Speak.
        /// </summary>
        private void InitializeSpeechBubble()
        {
            if (speechBubble == null)
            {
                var speechBubblePrefab = BundleResources.Load<SpeechBubble>("Prefabs/Cutscene/SpeechBubble");
                speechBubble = GameObject.Instantiate(speechBubblePrefab);
            }

            var lane = SlotEnum.GetLane();
            if (lane <= 1)
            {
                speechBubble.transform.localPosition = speechBubbleRightPosition;
            }
            else
            {
                speechBubble.transform.localPosition = speechBubbleLeftPosition;
            }

            speechBubble.gameObject.SetActive(false);
        }

        /// <summary>
        /// Ignored while a bubble is already queued, and ignored for null or empty speech, although
        /// the bubble is still set up first. The sequence calls Speak, then calls SpeakEnd after a
        /// delay of Duration + 0.8 s (2.8 s for a 2 s line). A Duration of zero or less adds no end
        /// step, so the bubble stays until SpeakEnd is called.
        /// </summary>
        public void ShowSpeechBubble(string Speech, float Duration, SpeechBubbleType BubbleType)
        {
            InitializeSpeechBubble();

            if (isSpeakingInQueue == true)
            {
                return;
            }

            string word = Speech;
            float delay = 0f;
            if (word.IsNullOrEmpty() == true)
            {
                return;
            }
            isSpeakingInQueue = true;

            var seq = DOTween.Sequence();
            seq.AppendDelayedCallback(delay, () => Speak(word, BubbleType));
            if (Duration > 0)
            {
                seq.AppendDelayedCallback(Duration + 0.8f + delay,
                    ()=>SpeakEnd());
            }
            // An active bubble is closed first, and the new sequence is delayed by the bubble
            // scale duration + 0.05 s so the disappear animation can play. ForceSpeakEnd kills the
            // previous speakingSequence, which is why the new one is stored only after this.
            if (IsSpeaking == true)
            {
                ForceSpeakEnd();
                seq.SetDelay(CutsceneDataRepository.PresentationData.SpeechBubbleScaleDuration + 0.05f);
            }
            speakingSequence = seq;
        }

        /// <summary>
        /// Clears the queued flag, which lets ShowSpeechBubble accept the next line. Parenting with
        /// worldPositionStays false keeps the left or right local position chosen earlier. The
        /// canvas order uses the override if given, else the default, and the name is the
        /// character's card name or empty for an empty slot.
        /// </summary>
        private void Speak(string word, 
            SpeechBubbleType speechBubbleType = SpeechBubbleType.Shout, int? overrideSortingOrder = null)
        {
            IsSpeaking = true;
            isSpeakingInQueue = false;

            speechBubble.transform.SetParent(speechBubbleHolder.transform, false);
            var holderCanvas = speechBubbleHolder.GetComponent<Canvas>();
            holderCanvas.sortingOrder = overrideSortingOrder.HasValue == false ? defaultSortingOrder : overrideSortingOrder.Value;
            
            var cardName = string.Empty;
            if (Character != null)
            {
                cardName = Character.Card.Name;
            }

            speechBubble.gameObject.SetActive(true);
            speechBubble.Initialize(speechBubbleType, cardName, word, speechBubbleHolder, 0.02f);
            speechBubble.PlayAppearanceWithoutLockCutsceneController(true);
        }

        /// <summary>
        /// Does nothing when not speaking or when the holder is destroyed. The sort order resets at
        /// once, while IsSpeaking clears only in the disappear callback.
        /// </summary>
        public void SpeakEnd()
        {
            if (IsSpeaking == false)
            {
                return;
            }
            else if (speechBubbleHolder.IsDestroyed())
            {
                return;
            }

            var holderCanvas = speechBubbleHolder.GetComponent<Canvas>();
            holderCanvas.sortingOrder = defaultSortingOrder;
            speechBubble.PlayDisappearance(false, () =>
            {
                speechBubble.gameObject.SetActive(false);
                IsSpeaking = false;
            });
        }

        /// <summary>
        /// Starts the disappear animation, kills any pending sequence so its Speak or SpeakEnd
        /// never fires, and clears IsSpeaking right away instead of waiting for the callback.
        /// </summary>
        private void ForceSpeakEnd()
        {
            SpeakEnd();

            if (speakingSequence != null)
            {
                speakingSequence.Kill();
                speakingSequence = null;
            }

            IsSpeaking = false;
        }

        /// <summary>
        /// Loads the Slot_Fill sprite on every call and returns its bounds size (x and y) in world
        /// units.
        /// </summary>
        public static Vector2 GetSize()
        {
            var sprite = BundleResources.Load<Sprite>("Images/Battlefield/Slot_Fill");
            return sprite.bounds.size;
        }

        /// <summary>
        /// Sets both sides of the link and skips whichever argument is null. Earlier links of
        /// either object are not cleared.
        /// </summary>
        public static void Link(Slot slot, Character character)
        {
            if (slot != null)
            {
                slot.Character = character;
            }

            if (character != null)
            {
                character.Slot = slot;
            }
        }

        /// <summary>
        /// Clears both references whether or not the two were linked to each other.
        /// </summary>
        public static void Unlink(Slot slot, Character character)
        {
            if (slot != null)
            {
                slot.Character = null;
            }

            if (character != null)
            {
                character.Slot = null;
            }
        }

        public static void Link(Slot slot, Notice notice)
        {
            if (slot != null)
            {
                slot.Notice = notice;
            }

            if (notice != null)
            {
                notice.Slot = slot;
            }
        }

        public static void Unlink(Slot slot, Notice notice)
        {
            if (slot != null)
            {
                slot.Notice = null;
            }

            if (notice != null)
            {
                notice.Slot = null;
            }
        }

        /// <summary>
        /// Carries the same speech, duration and bubble type that ShowSpeechBubble takes, plus the
        /// SlotEnum of the target slot.
        /// </summary>
        public class SlotCutsceneSpeech : PresentationMessageBase
        {
            public string Speech;
            public float Duration;
            public SpeechBubbleType BubbleType;
            public SlotEnum SlotEnum;
        }
        /// <summary>
        /// Names a target slot by SlotEnum, together with an IsHideAll flag.
        /// </summary>
        public class HideSlotCutsceneSpeech : PresentationMessageBase
        {
            public SlotEnum SlotEnum;
            public bool IsHideAll;
        }
        public class UpdateBackStateMessage : PresentationMessageBase
        {

        }
    }
}
