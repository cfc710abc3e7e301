/*
 * Drives one leader figure on the duel board. Initialize resolves the leader's data, loads its
 * sprite and turn effects, and places the figure from common and per-card offset data. It then
 * searches for a matching offscreen point, starts a looping idle scale tween and builds the speech
 * bubble and its holders. Most handlers then filter messages by PlayerNo or speech target to
 * update HP, play heal, hit and loot effects, and show speech. Normal speech runs through a
 * DOTween sequence that calls Speak, reopens the other leader's speech window and then calls
 * SpeakEnd. Appearance, disappearance, spawn and break animations move or swap the figure between
 * figureOffsetPosition and figureOffscreenPosition, which only hold real values after Initialize
 * has run.
 */
using System;
using System.Linq;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Cutscene;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using EvtaRel;
using Melvezo;
using Duel = EvtaRel.Duel;
using DG.Tweening;
using IxmeZa;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using AudioSource = UnityEngine.AudioSource;
using Debug = UnityEngine.Debug;
using Image = UnityEngine.UI.Image;
using Random = UnityEngine.Random;

namespace ZenviRen.DuelScene
{
    public partial class Leader : MonoBehaviour
    {
        public partial class LeaderNormalSpeech : PresentationMessageBase
        {
            public LeaderNormalSpeech()
            {
                // Starts at -1. CreateSpeechInternal receives this as the starting voice index
                // unless the sender sets one, and VoiceHelper.GetVoiceScript may replace it by
                // ref.
                SpeechIndex = -1;
            }
        }

        public partial class LeaderCutsceneSpeech : PresentationMessageBase
        {
            public LeaderCutsceneSpeech()
            {
                
            }
        }

        public partial class HideLeaderCutsceneSpeech : PresentationMessageBase
        {
            public HideLeaderCutsceneSpeech()
            {
            }
        }

        /// <summary>
        /// Reads and writes the sortingOrder of a Canvas on this same GameObject. Without a Canvas
        /// the getter reports 0 and the setter does nothing.
        /// </summary>
        public int SortingOrder
        {
            get
            {
                var canvas = gameObject.GetComponent<Canvas>();
                if (canvas != null)
                {
                    return canvas.sortingOrder;
                }

                return 0;
            }
            set
            {
                var canvas = gameObject.GetComponent<Canvas>();
                if (canvas != null)
                {
                    canvas.sortingOrder = value;
                }
            }
        }

        /// <summary>
        /// Looked up once by child path and cached. Figure, Image and RearEffectLayer all sit under
        /// this billboard, so the orientation set in InitializeBillboard carries over to them.
        /// </summary>
        public RectTransform BillboardTransform
        {
            get
            {
                if (billboardTransform == null)
                {
                    billboardTransform = gameObject.FindChild<RectTransform>("./Billboard");
                }

                return billboardTransform;
            }
        }

        /// <summary>
        /// Cached like BillboardTransform. Code below that reads the figureTransform field directly
        /// relies on this property having been read first, which happens inside InitializeTransform
        /// during Initialize.
        /// </summary>
        public RectTransform FigureTransform
        {
            get
            {
                if (figureTransform == null)
                {
                    figureTransform = gameObject.FindChild<RectTransform>("./Billboard/Figure");
                }

                return figureTransform;
            }
        }

        public Transform RearEffectLayer
        {
            get
            {
                if (rearEffectLayer == null)
                {
                    rearEffectLayer = gameObject.FindChild<RectTransform>("./Billboard/Figure/RearEffectLayer");
                }

                return rearEffectLayer;
            }
        }

        /// <summary>
        /// Cached on first read. Several later methods read the figureImage field directly and rely
        /// on InitializeImage having filled it through this property.
        /// </summary>
        public Image FigureImage
        {
            get
            {
                if (figureImage == null)
                {
                    figureImage = gameObject.FindChild<Image>("./Billboard/Figure/Image");
                }

                return figureImage;
            }
        }

        /// <summary>
        /// Found once by scene path and cached. InitializeBillboard reads it first, which fills the
        /// gameCamera field that InitializeTransform later uses directly.
        /// </summary>
        public Camera GameCamera
        {
            get
            {
                if (gameCamera == null)
                {
                    gameCamera = GameObjectEx.Find<Camera>("Root/GameCamera");
                }

                return gameCamera;
            }
        }

        /// <summary>
        /// Resolved once from GameSystem and cached. The speech code reads the duel flags and
        /// DuelType through it, and the break effect compares MyPlayerNo through it.
        /// </summary>
        private DuelModule DuelModule
        {
            get
            {
                if (_duelModule == null)
                {
                    _duelModule = GameSystem.FindModule<DuelModule>();
                }

                return _duelModule;
            }
        }

        private void Awake()
        {
            // Captures the placed position as the rest point that Initialize and PlayDamaged snap
            // the root back to.
            initialPosition = transform.position;

            GameSystem.RegisterObject(this);
        }

        private void OnDestroy()
        {
            // Skips unregistering once GameSystem reports it is no longer initialized.
            if (GameSystem.IsInitialized)
            {
                GameSystem.UnregisterObject(this);
            }
        }

        public bool HasSpine { get; private set; }

        public PlayerNo PlayerNo { get; private set; }

        public RectTransform FacePivot { get; private set; }

        public bool IsOpponent { get; private set; }

        public string Name
        {
            get { return data.Name; }
        }

        public string Desc
        {
            get { return leaderDesc; }
        }

        public bool IsSpeaking { get; private set; }

        public bool IsOpponentAllowedToSpeak { get; private set; }

        public int CurrentHp { get; private set; }

        public void Initialize(PlayerNo playerNo, Card card, string leaderDesc = "", bool isHideLeader = false)
        {
            PlayerNo = playerNo;
            // The side is inferred from world position: a leader at positive z is the opponent.
            // This flag then picks the opponent or own branch of every offset, effect path and
            // speech target below.
            IsOpponent = transform.position.z > 0;

            // A zero initialPosition is treated as unset and replaced by the current position. A
            // leader that really rests at the world origin takes this branch too, with the same
            // result.
            if (initialPosition == Vector3.zero)
            {
                initialPosition = transform.position;
            }

            // Restores the rest position, so a re-initialized leader starts where it was first
            // placed rather than where a hit tween left it.
            transform.position = initialPosition;

            data = LeaderDataRepository.Find(card.CardData.name);
            this.leaderDesc = leaderDesc;

            // The order matters. The billboard must face the camera first, which fills
            // billboardTransform and gameCamera for the steps after it. InitializeTransform
            // measures the loaded image and creates the FacePivot that the idle tween scale and
            // the speech holders build on.
            InitializeBillboard();
            InitializeImage(card.CardData.name);
            InitializeTransform(card.CardData.name);
            InitializeIdleAnimation();

            // The bubble and its holders are only built in play mode. Speak and SpeakEnd look
            // holders up in bubbleHolderDictionary, so they depend on this having run.
            if (Application.isPlaying)
            {
                InitializeSpeechBubble();
            }

            // Opens this leader's speech window for the other leader. OnHandleNormalSpeech checks
            // the opposing leader's flag before letting a non-StartOfTurn line through.
            IsOpponentAllowedToSpeak = true;

            if (isHideLeader)
            {
                // A hidden leader starts at the offscreen point with its image off. PlayAppearance
                // or DirectAppearance brings it back.
                InitialHideLeader();
            }
        }

        private void InitializeBillboard()
        {
            if (GameCamera == null)
            {
                Debug.LogError("카메라를 찾을 수 없습니다.");
            }

            // Aims the billboard along the camera's forward axis and up vector, so the flat figure
            // lies parallel to the view plane instead of turning toward the camera position.
            BillboardTransform.transform.LookAt(BillboardTransform.transform.position + GameCamera.transform.forward, GameCamera.transform.up);
        }

        public void InitializeImage(string cardName)
        {
            // The same sprite is copied into the turn effect images below, and every copy is
            // resized to OLD_CARDIMAGE_HEIGHT, so they all match the figure.
            var sprite = AssetBundleManager.LoadCardAsset<Sprite>(cardName, "character");
            FigureImage.sprite = sprite;
            FigureImage.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);

            // 머테리얼을 복사해 재질 수정(다음 실행시 원본으로 되돌리기 위함)
            FigureImage.material = Instantiate(FigureImage.material);
            // The alpha mask goes onto the per-leader material copy made just above. PlayDamaged
            // later drives _OverlayRatio on this same instance.
            var alphaSprite = BundleResources.Load<Sprite>("Images/Battlefield/LeaderAlpha");
            FigureImage.material.SetTexture("_MaskTex", alphaSprite.texture);

            // 턴 정보 이펙트 이미지
            if (turnEffectTimeline == null)
            {
                // Spawned only on the first call. A repeated InitializeImage reuses the timeline
                // and only refreshes the sprites below. It hangs under the figure and stays
                // inactive until PlayTurnEffect.
                var path = "Prefabs/FX/" + (IsOpponent ? "Fx_Duel_Opponentturn_BillboardScale" : "Fx_Duel_Myturn_BillboardScale");
                var effect = EffectPrefabPool.Spawn(path, FigureTransform);
                effect.SetActive(false);
                turnEffectTimeline = effect.GetOrAddComponent<PlayableDirectorHelper>();
            }

            Image[] turnEffectImages = turnEffectTimeline.GetComponentsInChildren<Image>();
            foreach (Image image in turnEffectImages)
            {
                image.sprite = sprite;
                image.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);
            }

            // 턴 정보 이펙트 입히기
            if (turnLensEffect == null)
            {
                var path = "Prefabs/FX/" + (IsOpponent ? "Fx_Duel_Opponentturn_LensGlow" : "Fx_Duel_Myturn_LensGlow");
                // Parented through the cached billboardTransform field, which InitializeBillboard
                // has already filled. Only the player's own glow gets a fixed local offset.
                var effect = EffectPrefabPool.Spawn(path, billboardTransform);
                effect.SetActive(false);
                turnLensEffect = effect.GetComponent<ParticleSystem>();

                if (!IsOpponent)
                {
                    effect.transform.localPosition = new Vector3(-0.4f, -0.08f, 0.0f);
                }
            }

            // The front and rear leader effects are only started at the HighQuality setting. At
            // other settings none are started here, though OnQualityChanged can start them later.
            if (GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.Quality).GetValueQualityOption() ==
                GraphicsConfigModule.QualityOption.HighQuality)
            {
                SetLeaderEffect(true);
            }
            
        }

        private void SetLeaderEffect(bool active)
        { 
            // Despawns any current effects before anything else, so repeated calls replace the
            // loops instead of stacking them. Calling with false leaves none.
            if (frontEffect != null)
            {
                EffectPrefabPool.Despawn(frontEffect);
                frontEffect = null;
            }

            if (backEffect != null)
            {
                EffectPrefabPool.Despawn(backEffect);
                backEffect = null;
            }

            if (active)
            {
                var cardName = Name;
                // "Me" is resolved by ref to the player's avatar card name before the presentation
                // data lookup. InitializeTransform makes the same substitution.
                if (cardName.Equals("Me"))
                {
                    AssetBundleManager.FindPlayerAvatarName(ref cardName);
                }

                CardPresentationData cardPresentationData = CardDataRepository.GetCardPresentationData(cardName); 

                // A leader without LeaderPresentationData ends with no effects. A null or empty
                // path skips only that one effect.
                if (cardPresentationData.LeaderPresentationData != null)
                {
                    string frontEffectPath = cardPresentationData.LeaderPresentationData.GetFrontEffectPath();
                    if (!frontEffectPath.IsNullOrEmpty())
                    {
                        frontEffect = EffectTool.PlayLoop(frontEffectPath, FigureImage.transform);
                    }

                    string rearEffectPath = cardPresentationData.LeaderPresentationData.GetRearEffectPath();
                    if (!rearEffectPath.IsNullOrEmpty())
                    {
                        backEffect = EffectTool.PlayLoop(rearEffectPath, RearEffectLayer);
                    }
                }
            }
        }

        private void InitializeIdleAnimation()
        {
            // Builds an endless yoyo between the current figure scale and that scale times
            // LeaderIdleScale, each leg lasting LeaderIdleDuration. It runs after
            // InitializeTransform, so the base scale already includes the mirror sign. For
            // example, base scale (-1,1,1) and LeaderIdleScale 1.02 swing to (-1.02,1.02,1.02) and
            // back.
            float toneAmount = PresentationDataRepository.Data.Leader.LeaderIdleDuration;
            float toneScale = PresentationDataRepository.Data.Leader.LeaderIdleScale;
            float toneStartOffset = PresentationDataRepository.Data.Leader.LeaderIdleStartOffset;

            Tweener tone = FigureTransform.DOScale(FigureTransform.localScale * toneScale, toneAmount);
            tone.SetLoops(-1, LoopType.Yoyo);

            // The opponent's loop is jumped forward by LeaderIdleStartOffset, so the two leaders
            // pulse out of phase.
            if (IsOpponent)
            {
                tone.Goto(toneStartOffset, true);
            }

            // Stored under the figure GameObject's hash so Stop/ResumeIdleAnimation can find it.
            // If the LeaderScaling option is off, it is rewound at once.
            ActiveTweenPool.Instance.Add(IdleTweenHashCode(), tone);

            if (!GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.LeaderScaling).GetValueBool())
            {
                StopIdleAnimation();
            }
        }

        private int IdleTweenHashCode()
        {
            // Key for the idle tween in ActiveTweenPool. It is separate from the figureTransform
            // hash used by the appear and disappear tweens and from the root transform hash used
            // by PlayDamaged.
            return FigureTransform.gameObject.GetHashCode();
        }

        private void InitializeTransform(string cardName)
        {
            // "Me" becomes the player's avatar card name for the offset and face lookups.
            if (cardName.Equals("Me"))
            {
                AssetBundleManager.FindPlayerAvatarName(ref cardName);
            }

            var cardOffsetData = LeaderDataRepository.GetOffsetData(cardName, LeaderDataResolutions.ScreenResolution.Res_Properly);
            var commonOffsetData = LeaderDataRepository.GetCommonOffsetData();
            // Position is the common offset plus the card's offset for this side. Scale is a sign
            // vector times both scales, and rotation is about z only. For example, common
            // OpponentScale 0.8, card scale 1.25 and reversal true give localScale (-1,1,1).
            if (IsOpponent)
            {
                FigureTransform.localPosition = commonOffsetData.OpponentPosition + cardOffsetData.OpponentPosition;

                var mirrorScale = new Vector3(cardOffsetData.OpponentReversal ? -1.0f : 1.0f, 1.0f, 1.0f);
                FigureTransform.localScale = mirrorScale * commonOffsetData.OpponentScale * cardOffsetData.OpponentScale;

                FigureTransform.localRotation = Quaternion.Euler(0, 0, cardOffsetData.OpponentRotation);
            }
            else
            {
                FigureTransform.localPosition = commonOffsetData.MyPosition + cardOffsetData.MyPosition;

                var mirrorScale = new Vector3(cardOffsetData.MyReversal ? -1.0f : 1.0f, 1.0f, 1.0f);
                FigureTransform.localScale = mirrorScale * commonOffsetData.MyScale * cardOffsetData.MyScale;

                FigureTransform.localRotation = Quaternion.Euler(0, 0, cardOffsetData.MyRotation);
            }

            // The world position reached here is the on-screen rest point used by the appear,
            // disappear and spawn code.
            figureOffsetPosition = FigureTransform.position;

            // face pivot
            if (FacePivot == null)
            {
                FacePivot = new GameObject("Face Pivot").AddComponent<RectTransform>();
                FacePivot.SetParent(FigureImage.rectTransform);
            }

            // The face pivot sits under the figure image at the card view's face position, scaled
            // by OLDTOCARD_RATIO. The speech bubble and its holders are positioned from it.
            FacePivot.localPosition = CardDataRepository.FindCardViewFaceData(cardName).FacePosition.ToVector2() * MagicNumbers.OLDTOCARD_RATIO;
            FacePivot.localRotation = Quaternion.identity;
            FacePivot.localScale = Vector3.one;
            FacePivot.sizeDelta = Vector2.one;

            // 카메라 destance
            var distance = 0.0f;
            // The search moves the figure away from z = 0 in steps of a quarter of its starting z.
            // It stops when one image corner projects at least as far from the screen centre as
            // the screen's half-diagonal. At 1920x1080 the half vector is (960,540) with squared
            // length 1213200, so the corner must be about 1101 px out.
            var step = FigureTransform.position.z / 4.0f;

            var screenHalf = new Vector2(Screen.width / 2.0f, Screen.height / 2.0f);
            var screenHalfSqrMagnitude = screenHalf.sqrMagnitude;
            var figureCorners = new Vector3[4];
        
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right. The opponent
            // therefore tests its bottom-left corner (index 0) and the player's leader its
            // top-right (index 2).
            var indexIngame = IsOpponent ? 0 : 2;

            Vector2 pointScreenAfterTrans;
            do
            {
                distance += step;
                FigureTransform.position += new Vector3(0.0f, 0.0f, step);
                FigureImage.rectTransform.GetWorldCorners(figureCorners);
            
                // Uses the gameCamera field directly; InitializeBillboard filled it by reading
                // GameCamera.
                var pointAfterTrans = (Vector2)gameCamera.WorldToScreenPoint(figureCorners[indexIngame]);
                pointScreenAfterTrans = pointAfterTrans - screenHalf;

            } while (pointScreenAfterTrans.sqrMagnitude < screenHalfSqrMagnitude);

            // Stores the found point as the offscreen position for PlayAppearance,
            // PlayDisappearance and InitialHideLeader, then puts the figure back on screen.
            figureOffscreenPosition = FigureTransform.position;
            FigureTransform.position = figureOffsetPosition;
        }

        private void InitializeSpeechBubble()
        {
            var bubbleTemplate = BundleResources.Load<SpeechBubble>("Prefabs/Cutscene/SpeechBubble");

            // Instantiated once and reused on later Initialize calls. It starts hidden and is
            // re-parented into a holder by each Speak.
            if (speechBubble == null)
            {
                speechBubble = Instantiate(bubbleTemplate);
            }

            speechBubble.transform.localPosition = Vector3.zero;
            speechBubble.Initialize(SpeechBubbleType.Shout, string.Empty, string.Empty, FacePivot.gameObject, 0.02f);
            speechBubble.gameObject.SetActive(false);

           
            // Dividing by the figure's x scale counters that scale for the holder offset and size.
            // A mirrored figure has a negative x scale, so it flips the sign: (0.5,1)/-1 gives
            // (-0.5,-1,0).
            InitializeHolder(SpeechLocation.AllOutAttack, new Vector3(0.5f, 1.0f) / figureTransform.transform.localScale.x, 1);
            InitializeHolder(SpeechLocation.Normal, IsOpponent ? new Vector3(-1.108f, -0.9f, 0.0f) : new Vector3(0.798f, 0.826f, 0.0f) , IsOpponent ? 1.7f / figureTransform.transform.localScale.x : 1.00f);
        }

        private void InitializeHolder(SpeechLocation speechLocation, Vector3 offset, float scale)
        {
            // An existing holder for the location is reused, so re-initializing moves it instead
            // of adding another.
            GameObject holder = bubbleHolderDictionary.ContainsKey(speechLocation) == false
                ? (new GameObject((speechLocation + "Holder")))
                : (bubbleHolderDictionary[speechLocation]);

            holder.GetOrAddComponent<RectTransform>();
            holder.transform.SetParent(figureTransform);
            // The holder starts at the face pivot's world position and is then shifted by offset
            // in the figure's local space. Its rotation cancels the figure's local rotation, so
            // the bubble stays level.
            holder.transform.position = FacePivot.position;
            holder.transform.localPosition += offset;
            holder.transform.localScale = FigureImage.transform.localScale * scale;
            holder.transform.localEulerAngles = -figureTransform.transform.localEulerAngles;

            // Each holder has its own overriding Canvas, so Speak can raise one holder's
            // sortingOrder without touching the leader's canvas.
            var canvas = holder.GetOrAddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = defaultSortingOrder;
            
            bubbleHolderDictionary[speechLocation] = holder;
        }

        private void InitialHideLeader()
        {
            // figureOffsetPosition is left untouched, so a later appearance can slide back to it.
            figureTransform.position = figureOffscreenPosition;
            FigureImage.gameObject.SetActive(false);
        }

        [Handler]
        private void OnHandle(SetLeaderHpMessage msg)
        {
            // Only messages for this leader's PlayerNo update CurrentHp; nothing visual is played.
            if (msg.Player != PlayerNo)
            {
                return;
            }

            CurrentHp = msg.Hp;
        }

        [Handler]
        private void OnHandle(SetLeaderHpRecoveryMessage msg)
        {
            if (msg.Player != PlayerNo)
            {
                return;
            }

            // Stores the new HP and plays a one-shot heal effect on the figure. The effect is
            // recolored through ColorSelector, counter-rotated like the speech holders and has its
            // sound muted.
            CurrentHp = msg.Hp;
            string effectPath = "Prefabs/FX002/Fx_Story_Heal";
            
            EffectTool.PlayOnce(effectPath, figureTransform, true
                ,initAction: effect => { 
                    ColorSelector.Set(effect.gameObject, "Red");
                    effect.transform.localEulerAngles = -figureTransform.transform.localEulerAngles;
                }, muteSound: true);
        }

        [Handler]
        private void OnChangeLanguage(ChangeLanguageMessage changeLang)
        {
            // Re-dispatches whichever speech message was shown last, and the handlers apply their
            // usual checks again. Each handler clears the other stored message, so at most one
            // branch runs. The sequence is then jumped to its 1 s point and the text animation
            // finished.
            if (lastNormalSpeechMsg != null)
            {
                lastNormalSpeechMsg.Dispatch();
                speakingSequence.Goto(1.0f);
                speechBubble.CompleteTextAnimation();
            }

            if (lastCursceneSpeechMsg != null)
            {
                lastCursceneSpeechMsg.Dispatch();
                speakingSequence.Goto(1.0f);
                speechBubble.CompleteTextAnimation();
            }
        }

        [Handler]
        private void OnHandleNormalSpeech(LeaderNormalSpeech msg)
        {
            // Normal speech is refused while a cutscene line owns the bubble, when the duel
            // disables leader speech, or when the message targets the other side. It is also
            // refused while a line is queued or showing.
            if (isCutsceneSpeech)
            {
                return;
            }
            
            if (DuelModule.Duel.HasFlag(Duel.DuelFlag.DisableLeaderSpeech))
            {
                return;
            }
            
            // 상대(Target)가 맞나?
            var relativeTarget = IsOpponent ? SpeechTarget.Opponent : SpeechTarget.Me;
            var isTarget = msg.SpeechTarget == relativeTarget || msg.SpeechTarget == SpeechTarget.Both;
            if (!isTarget)
            {
                return;
            }

            if (isSpeakingInQueue || IsSpeaking)
            {
                return;
            }

            // StartOfTurn skips the window check, so a turn greeting is not held back by the other
            // leader's last line.
            if (msg.SpeechType != SpeechType.StartOfTurn)
            {
                var battlefield = GameSystem.FindModule<BattlefieldModule>();
                var relativeOpponent = battlefield.GetRelativeOpponentLeader(PlayerNo);
                if (!relativeOpponent.IsOpponentAllowedToSpeak)
                {
                    return;
                }
            }

            var word = string.Empty;
            var soundDuration = -1.0f;

            // Only StartOfTurn (0.1 s) and CardSwitch (0.6 s) add a delay. The same delay goes to
            // the voice playback and into the bubble timing below.
            float delayTime = 0.0f;
            switch (msg.SpeechType)
            {
                case SpeechType.StartOfTurn:
                    {
                        delayTime = 0.1f;
                        word = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.StartOfTurn, out soundDuration, msg.SpeechIndex, delayTime);
                        break;
                    }
                case SpeechType.MatchWin:
                    {
                        word = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.MatchWin, out soundDuration, msg.SpeechIndex);
                        break;
                    }
                case SpeechType.AttackMove:
                    {
                        word = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.AttackMove, out soundDuration, msg.SpeechIndex);
                        break;
                    }
                case SpeechType.FinishingAttack:
                    {
                        word = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.FinishingAttack, out soundDuration, msg.SpeechIndex);
                        break;
                    }
                case SpeechType.UsingActionCard:
                {
                    // Speaks only when DuelSceneMainModule reports HasNoInputAfterActionCard, and
                    // it uses this leader's own Name instead of msg.LeaderName.
                    var battlefield = GameSystem.FindModule<DuelSceneMainModule>();
                    if (!battlefield.HasNoInputAfterActionCard)
                    {
                        battlefield.HasNoInputAfterActionCard = false;
                        return;
                    }
                    
                    word = CreateSpeechInternal(Name, VoiceHelper.VoiceType.UsingActionCard, out soundDuration, msg.SpeechIndex);
                        break;
                    }
                case SpeechType.FirstShard:
                    {
                        word = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.FirstShard, out soundDuration, msg.SpeechIndex);
                        break;
                    }
                case SpeechType.ShardObtainA:
                    {
                        word = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.ShardObtainA, out soundDuration, msg.SpeechIndex);
                        break;
                    }
                case SpeechType.ShardObtainB:
                    {
                        word = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.ShardObtainB, out soundDuration, msg.SpeechIndex);
                        break;
                    }
                case SpeechType.ShardObtainC:
                    {
                        word = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.ShardObtainC, out soundDuration, msg.SpeechIndex);
                        break;
                    }
                case SpeechType.MaximumShards:
                    {
                        word = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.MaximumShards, out soundDuration, msg.SpeechIndex);
                        break;
                    }
                case SpeechType.InsufficientShards:
                    {
                        word = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.InsufficientShards, out soundDuration, msg.SpeechIndex);
                        break;
                    }
                case SpeechType.CardSwitch:
                {
                    delayTime = 0.60f;
                        word = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.CardSwitch, out soundDuration, msg.SpeechIndex, delayTime);
                        break;
                    }
                case SpeechType.FOCUS_ALL_OUT_ATTACK:
                    {
                        word = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.ALL_OUT_ATTACK_ANNOUNCE, out soundDuration, msg.SpeechIndex);
                        break;
                    }
                case SpeechType.FOCUS_DEAD_ALL_OUT_ATTACK:
                    {
                        word = CreateSpeechInternal(msg.LeaderName, VoiceHelper.VoiceType.ALL_OUT_ATTACK_FINISH, out soundDuration, msg.SpeechIndex);
                        break;
                    }
                // Any SpeechType not listed here throws, so a new speech type needs its own case.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // An empty word means no script line was found. Nothing is queued, and the voice cache
            // and state stay as they were.
            if (word.IsNullOrEmpty())
            {
                return;
            }

            // Remembers the message for OnChangeLanguage and marks a line as queued. That blocks
            // further speech until Speak clears isSpeakingInQueue.
            lastNormalSpeechMsg = msg;
            lastCursceneSpeechMsg = null;
            isSpeakingInQueue = true;

            // 행동 제한 타이밍 계산
            IsOpponentAllowedToSpeak = false;
            Sequence sequen = DOTween.Sequence();

            sequen.AppendDelayedCallback(delayTime, () => { Speak(word, SpeechLocation.Normal,msg.BubbleType); });

            // With a clip, inputDelay is soundDuration + delayTime; without one (soundDuration <
            // 0) it is msg.Duration + 0.8 + delayTime. Example: StartOfTurn with a 2.0 s clip
            // gives 2.1 and inputDelayEnd 1.6. A 0.3 s clip with no delay clamps inputDelayEnd to
            // 0.
            var inputDelay = soundDuration < 0.0f ? msg.Duration + 0.8f + delayTime : soundDuration + delayTime;
            var inputDelayEnd = Mathf.Max(0.0f, inputDelay - 0.5f);
            
            // The three callbacks follow each other in order: show the bubble after delayTime,
            // reopen the other leader's window after inputDelayEnd, then call SpeakEnd 0.5 s
            // later.
            sequen.AppendDelayedCallback(inputDelayEnd, () => { IsOpponentAllowedToSpeak = true; });

            // 말풍선 종료 타이밍 계산
            sequen.AppendDelayedCallback(0.5f, () => { SpeakEnd(); });
            
            if (IsSpeaking)
            {
                ForceSpeakEnd(); 
                sequen.SetDelay(CutsceneDataRepository.PresentationData.SpeechBubbleScaleDuration + 0.05f); 
            }
            
            // Kept so ForceSpeakEnd can kill it and OnChangeLanguage can jump it forward.
            speakingSequence = sequen;
        }

        private string CreateSpeechInternal(string leaderName, VoiceHelper.VoiceType voiceType, out float soundDuration, int soundIndex, float delay = 0f)
        {
            // 보이스 타입과 보이스 인덱스 이용해서 speech 가져옴
            var duelType = DuelModule.Duel.DuelType;
            // The lookup receives whether this is the player's own leader, and VoiceHelper may
            // rewrite soundIndex by ref.
            var word = VoiceHelper.GetVoiceScript(leaderName, IsOpponent == false, voiceType, duelType, ref soundIndex);
            var seq = -1;

            // voiceRecordCache holds the index last used per voice type name. If the lookup lands
            // on that same index, the next index is tried once. For example, a last StartOfTurn
            // index of 2 and a new result of 2 move to 3.
            if (voiceRecordCache.TryGetValue(voiceType.ToString(), out seq) && soundIndex == seq)
            {
                ++soundIndex;
                word = VoiceHelper.GetVoiceScript(leaderName, IsOpponent == false, voiceType, duelType, ref soundIndex);
            }

            if (word.IsNullOrEmpty())
            {
                soundDuration = -1.0f;
                return String.Empty;
            }

            // Only a non-empty line updates the cache and plays the voice. The returned length
            // becomes soundDuration, which drives the bubble timing in the caller.
            voiceRecordCache.AddOrUpdate(voiceType.ToString(), soundIndex);

            // 음성 재생
            soundDuration = VoiceHelper.PlayVoice(leaderName, voiceType, soundIndex, delay);
            return word;
        }

        [Handler]
        private void OnHandleCutsceneSpeech(LeaderCutsceneSpeech msg)
        {
            // 상대(Target)가 맞나?
            var relativeTarget = IsOpponent ? SpeechTarget.Opponent : SpeechTarget.Me;
            var isTarget = msg.SpeechTarget == relativeTarget || msg.SpeechTarget == SpeechTarget.Both;
            if (!isTarget)
            {
                return;
            }

            // Unlike normal speech, a cutscene line may replace one that is already showing. It is
            // only refused while another line is queued but not yet shown.
            if (isSpeakingInQueue)
            {
                return;
            }

            // The text is produced by the message's SpeechFunc at handling time, and produced
            // again if OnChangeLanguage re-dispatches the message.
            var word = msg.SpeechFunc.Invoke();
            var delayTime = 0.0f;

            if (word.IsNullOrEmpty())
            {
                return;
            }

            lastNormalSpeechMsg = null;
            lastCursceneSpeechMsg = msg;

            // 말하는 중 연출 시작
            isCutsceneSpeech = true;
            // isCutsceneSpeech stays set until a SpeakEnd disappearance callback clears it, and it
            // blocks normal speech until then. This handler does not touch
            // IsOpponentAllowedToSpeak.
            isSpeakingInQueue = true;

            Sequence sequen = DOTween.Sequence();

            sequen.AppendDelayedCallback(delayTime, () => { Speak(word, SpeechLocation.Normal, msg.BubbleType); });
            // A Duration of zero or less gives the bubble no timed end. It then stays until
            // SpeakEnd is called, for example by HideLeaderCutsceneSpeech. A positive Duration
            // closes it after Duration + 0.8 s.
            if (msg.Duration > 0.0f)
            {
                sequen.AppendDelayedCallback(
                    msg.Duration + 0.8f + delayTime,
                    () => { SpeakEnd(); });
            }

            // If a bubble is still showing, it is closed without locking the cutscene controller
            // and the old sequence is killed. The new sequence is delayed by the bubble scale
            // duration plus 0.05 s so the old bubble can shrink first.
            if (IsSpeaking)
            {
                ForceSpeakEnd();
                sequen.SetDelay(CutsceneDataRepository.PresentationData.SpeechBubbleScaleDuration + 0.05f);
            }

            speakingSequence = sequen;
        }

        [Handler]
        private void OnHandleCutsceneSpeech(HideLeaderCutsceneSpeech msg)
        {
            // 상대(Target)가 맞나?
            var relativeTarget = IsOpponent ? SpeechTarget.Opponent : SpeechTarget.Me;
            var isTarget = msg.SpeechTarget == relativeTarget || msg.SpeechTarget == SpeechTarget.Both;
            if (!isTarget)
            {
                return;
            }

            // Closes the targeted leader's bubble with the cutscene controller locked; SpeakEnd
            // does nothing if the leader is not speaking.
            SpeakEnd();
        }

        [Handler]
        private void OnPlayDamaged(HitLeaderMessage msg)
        {
            if (msg.Player == PlayerNo)
            {
                // Forwards hits for this PlayerNo to PlayDamaged with the message's effect,
                // final-attack and mute settings.
                PlayDamaged(msg.HitEffect, msg.FinalAttack, msg.MuteSound);
            }
        }

        [Handler]
        private void OnQualityChanged(GraphicsConfigModule.GraphicsConfigChangedBroadcast msg)
        {
            // LeaderScaling true restarts the idle tween from its start, and false rewinds it.
            if (msg.ConfigType == GraphicsConfigModule.ConfigType.LeaderScaling)
            {
                if (!msg.ConfigValue.GetValueBool())
                {
                    StopIdleAnimation();
                }
                else
                {
                    ResumeIdleAnimation();
                }
            }

            // For EffectPolishing, a true value removes the front and rear leader effects and a
            // false value restarts them. This happens whatever the Quality setting checked in
            // InitializeImage.
            if (msg.ConfigType == GraphicsConfigModule.ConfigType.EffectPolishing)
            {
                if (msg.ConfigValue.GetValueBool())
                {
                    SetLeaderEffect(false);
                }
                else
                {
                    SetLeaderEffect(true);
                }
            }
        }

        /// <summary>
        /// Holds only the latest loot effect; each new one destroys the previous instance first.
        /// </summary>
        private GameObject lootEffect;

        [Handler]
        private void OnHandle(PlayLeaderLootEffectMessage msg)
        {
            if (PlayerNo == msg.Player)
            {
                if (lootEffect != null)
                {
                    EffectTool.Destroy(lootEffect);
                }

                // Uses the figureImage field, which FigureImage fills during initialization.
                lootEffect = EffectTool.PlayOnce("Prefabs/FX/Fx_DuelLeader_BuffCry_A", figureImage.transform, true, onComplete: null,
                    initAction: null, muteSound: false);

                string[] effects = { "Fx_BuffImage_01", "Fx_BuffImage_02", "Fx_BuffImage_White" };
                // Each named particle system is sized to the leader image's sizeDelta and given
                // the leader texture, so the buff effect shows this leader's own image.
                foreach (string s in effects)
                {
                    var complexEffect = lootEffect.FindChildByName<ParticleSystem>(s);

                    var main = complexEffect.main;
                    var imageSize = figureImage.rectTransform.sizeDelta;
                    main.startSizeX = new ParticleSystem.MinMaxCurve(imageSize.x);
                    main.startSizeY = new ParticleSystem.MinMaxCurve(figureImage.rectTransform.sizeDelta.y);

                    var support = complexEffect.GetComponent<MaterialTextureSetter>();
                    support.ApplyMainTexture(figureImage.mainTexture, MaterialTextureSetter.TextureSoruce.LeaderImage);
                }

                ColorSelector.Set(lootEffect, "Yellow");
            }
        }

        public void Speak(string word, SpeechLocation speechLocation, SpeechBubbleType speechBubbleType = SpeechBubbleType.Shout, int? overrideSortingOrder = null,
            float perCharacterDelay = 0.02f)
        {
            // Moves the leader from queued to speaking. The single shared bubble is re-parented
            // under the holder for the location, which InitializeSpeechBubble must have created.
            IsSpeaking = true;

            isSpeakingInQueue = false;

            var holder = bubbleHolderDictionary[speechLocation];
            speechBubble.transform.SetParent(holder.transform, false);

            var canvas = holder.GetComponent<Canvas>();
            // A null overrideSortingOrder falls back to defaultSortingOrder; SpeakEnd restores the
            // default on the Normal holder.
            canvas.sortingOrder = overrideSortingOrder != null ? overrideSortingOrder.Value : defaultSortingOrder;

            holder.SetActive(true);
            speechBubble.gameObject.SetActive(true);
            speechBubble.Initialize(speechBubbleType, data.Name, word, FacePivot.position, 0.02f);
            speechBubble.PlayAppearanceWithoutLockCutsceneController();
        }

        public void SpeakEnd(bool lockCutsceneController = true)
        {
            if (!IsSpeaking)
            {
                return;
            }

            // SpeakEnd works on the Normal holder whatever location Speak used. Bubbles shown
            // under other holders are hidden through speechBubble itself.
            var speechBubbleHolder = bubbleHolderDictionary[SpeechLocation.Normal];
            if (speechBubbleHolder.IsDestroyed())
            {
                return;
            }

            var canvas = speechBubbleHolder.GetComponent<Canvas>();
            canvas.sortingOrder = defaultSortingOrder;
            // IsSpeaking and isCutsceneSpeech are only cleared in the disappearance callback, so
            // they stay true while the bubble animates out. The flag picks whether that
            // disappearance locks the cutscene controller.
            if (lockCutsceneController)
            {
                speechBubble.PlayDisappearance(false, () =>
                {
                    speechBubble.gameObject.SetActive(false);
                    speechBubbleHolder.SetActive(false);
                    IsSpeaking = false;
                    isCutsceneSpeech = false;
                });
            }
            else
            {
                speechBubble.PlayDisappearanceWithoutLockCutsceneController(false, () =>
                {
                    speechBubble.gameObject.SetActive(false);
                    speechBubbleHolder.SetActive(false);
                    IsSpeaking = false;
                    isCutsceneSpeech = false;
                });
            }
        }

        public void ForceSpeakEnd()
        {
            // Starts the unlocked disappearance, then kills the pending sequence without
            // completing it, so its remaining Speak, window and SpeakEnd callbacks never run.
            SpeakEnd(false);

            if (speakingSequence != null)
            {
                speakingSequence.Kill(false);
                speakingSequence = null;
            }

            // Clears IsSpeaking and reopens the other leader's window at once, without waiting for
            // the disappearance callback.
            IsSpeaking = false;
            IsOpponentAllowedToSpeak = true;
        }

        public void PlayDamaged(string hitEffectName = "", bool finalAttack = false, bool muteSound = false)
        {
            var grayDuration = PresentationDataRepository.Data.Leader.LeaderHitDuration;
            var ease = PresentationDataRepository.Data.Leader.LeaderHitMoveEase;
            var moveY = PresentationDataRepository.Data.Leader.LeaderHitMoveY;
            var shakeStrength = PresentationDataRepository.Data.Leader.LeaderHitShakeStrength;
            var shakeVibrato = PresentationDataRepository.Data.Leader.LeaderHitShakeVibrato;
            
            // These two leaders, matched by Name, get an extra reflect effect on every hit.
            if (Name == "BlackPantherTChalla")
            {
                DirectorTool.PlayOnce("Prefabs/FX/Fx_DuelLeader_BlackPanther_ReflectAccrue",
                    FigureImage.transform);
            }
            if (Name == "BlackPantherModernTChalla")
            {
                DirectorTool.PlayOnce("Prefabs/FX001/Fx_DuelLeader_BlackPanther_Modern_ReflectAccrue",
                    FigureImage.transform);
            }
            
            if (finalAttack)
            {
                // A final attack replaces any given hit effect with the finish-hit effect for this
                // side.
                hitEffectName = IsOpponent ? "Prefabs/FX/Fx_DuelLeader_FinishHit_Opponent" : "Prefabs/FX/Fx_DuelLeader_FinishHit_My"; 
            }
            if (!hitEffectName.IsNullOrEmpty())
            {
                // Hit effects play on the billboard at half time scale and sorting order 50.
                EffectTool.PlayOnce(hitEffectName, billboardTransform,
                    true, initAction: effect =>
                    {
                        var controller = effect.GetOrAddComponent<EffectController>();

                        controller.SetTimeScale(0.5f);

                        var sortingGroup = effect.GetOrAddComponent<SortingGroup>();
                        sortingGroup.sortingOrder = 50;
                    }, muteSound: muteSound);
            }

            // An earlier hit sequence, stored under the root transform's hash, is rewound first,
            // so overlapping hits restart from rest instead of stacking.
            var animTween = ActiveTweenPool.Instance.FindTween(transform.GetHashCode());
            if (animTween != null)
            {
                animTween.Rewind(true);
            }

            var seq = DOTween.Sequence();

            ActiveTweenPool.Instance.Add(transform.GetHashCode(), seq);

            var overlayRatio = 0.0f;

            // The blink splits grayDuration into three equal thirds. It tints yellow while
            // _OverlayRatio rises from 0 to 1, then red, then white while the ratio falls back to
            // 0. With grayDuration 0.6 each third lasts 0.2 s.
            var colorBlink = DOTween.Sequence();
            colorBlink.Append(FigureImage.DOColor(Color.yellow, grayDuration / 3.0f));
            colorBlink.Join(DOTween.To(() => overlayRatio, (ratio) =>
            {
                overlayRatio = ratio;
                FigureImage.material.SetFloat("_OverlayRatio", overlayRatio);
            }, 1.0f, grayDuration / 3.0f));

            colorBlink.Append(FigureImage.DOColor(Color.red, grayDuration / 3.0f));

            colorBlink.Append(FigureImage.DOColor(Color.white, grayDuration / 3.0f));
            colorBlink.Join(DOTween.To(() => overlayRatio, (ratio) =>
            {
                overlayRatio = ratio;
                FigureImage.material.SetFloat("_OverlayRatio", overlayRatio);
            }, 0.0f, grayDuration / 3.0f));

            seq.Join(colorBlink);

            // The root snaps to initialPosition before the relative move, so each push starts from
            // rest.
            transform.position = initialPosition;

            // moveY is in hundredths of a unit: LeaderHitMoveY 20 moves the root 0.2 along z over
            // half of grayDuration. That is toward positive z for the opponent and negative z for
            // the player, and the two-loop yoyo brings it back.
            var posMoveY = moveY / 100.0f;
            Tweener tweener = transform.DOMoveZ(IsOpponent ? posMoveY : -posMoveY, grayDuration / 2.0f);
            tweener.SetEase(ease);
            tweener.SetLoops(2, LoopType.Yoyo);
            tweener.SetRelative();

            seq.Join(tweener);

            // Normal hits shake for grayDuration with the configured strength (also in hundredths)
            // and vibrato. A final attack uses a fixed 0.15 s shake of strength 0.2 and vibrato
            // 150, with its timeScale set to 0.1.
            if (finalAttack == false)
            {
                var shakeTween = figureTransform.DOShakePosition(grayDuration, shakeStrength / 100.0f, shakeVibrato);
                seq.Join(shakeTween);
            }
            else
            {
                var shakeTween = figureTransform.DOShakePosition(0.15f, 0.2f, 150);
                shakeTween.timeScale = 0.1f;
                seq.Join(shakeTween);
            }

            Presentation.Holder.Add(seq);
        }
        
        public void SetGlow(bool enable)
        {
            
        }

        public void InitiailzeImageBreakEffect()
        {
            // Picks the blue break effect for the local player's leader and red otherwise. The
            // local leader is sorted at 10 and the other at -10.
            var path = PlayerNo == DuelModule.Duel.MyPlayerNo ? "Prefabs/FX/Fx_Leader_Billboard_Break_blue" : "Prefabs/FX/Fx_Leader_Billboard_Break_red";
            figureImageBreak = EffectPrefabPool.Spawn(path);

            figureImageBreak.transform.SetParent(figureTransform);
            figureImageBreak.transform.position = figureTransform.position;
            figureImageBreak.transform.localScale = figureTransform.localScale;
            figureImageBreak.transform.localRotation = Quaternion.identity;

            var sortingGroup = figureImageBreak.GetOrAddComponent<SortingGroup>();
            sortingGroup.sortingOrder = PlayerNo == DuelModule.Duel.MyPlayerNo ? 10 : -10;

            var renderer = figureImageBreak.FindChildByName<SkinnedMeshRenderer>("Billboard_Leader_Break");
            // The break mesh takes the current figure texture, so this must run after
            // InitializeImage. The effect stays inactive until PlayBreak.
            renderer.material.SetTexture("_MainTex", this.FigureImage.mainTexture);

            figureImageBreak.SetActive(false);
        }

        public float GetBreakEffectDuration()
        {
            // Returns 0 when no break effect exists, which includes after PlayBreak's completion
            // callback has destroyed it.
            if (figureImageBreak == null)
            {
                return 0.0f;
            }
            var script = figureImageBreak.GetComponent<PlayableDirectorHelper>();
            return script.Duration;
        }

        public bool IsPlayingBreakEffect()
        {
            return figureImageBreak != null && figureImageBreak.activeInHierarchy;
        }

        public void PlayBreak()
        {
            // Only a visible figure can break.
            if (!IsAppear())
            {
                return;
            }
            
            // The image is hidden before the effect check, so with no break effect the leader just
            // disappears and an error is logged.
            FigureImage.gameObject.SetActive(false);
            if (figureImageBreak == null)
            {
                Debug.LogError("figureImageBreak가 초기화되지 않았습니다.");
                return;
            }
            
            figureImageBreak.SetActive(true);
            var playableDirector = figureImageBreak.GetComponent<PlayableDirectorHelper>();
            // The effect destroys itself when its timeline finishes. The sound plays only if the
            // timeline was not already playing.
            playableDirector.SetOnComplete(() => { Destroy(figureImageBreak); });

            if (!playableDirector.IsPlaying)
            {
                playableDirector.Play();
                SoundModule.PlaySoundGroup("Bf_Combat_LeaderDestroy");
            }
        }

        public void PlayAppearance()
        {
            // Completes any running appear or disappear tween so its end state is applied before
            // the new slide starts.
            var tween = ActiveTweenPool.Instance.FindTween(figureTransform.GetHashCode());
            if (tween != null)
            {
                tween.Complete();
            }

            FigureImage.gameObject.SetActive(true);
            
            var duration = PresentationTimingConstants.LeaderAppearDuration;
            var ease     = PresentationTimingConstants.LeaderAppearEase;

            // Slides from the offscreen point to figureOffsetPosition; both points come from
            // InitializeTransform.
            figureTransform.position = figureOffscreenPosition;

            var tweener = figureTransform.DOMove(figureOffsetPosition, duration);
            tweener.SetEase(ease);

            Presentation.Holder.Add(tweener);
            ActiveTweenPool.Instance.Add(figureTransform.GetHashCode(), tweener);
            SoundModule.PlaySoundGroup("UI_Deck_Cardslot_Release");
        }
        
        public void DirectAppearance()
        {
            // Same end state as PlayAppearance, reached at once with no tween or sound.
            FigureImage.gameObject.SetActive(true);
            figureTransform.position = figureOffsetPosition;
        }

        public void PlayDisappearance()
        {
            var tween = ActiveTweenPool.Instance.FindTween(figureTransform.GetHashCode());
            if (tween != null)
            {
                tween.Complete();
            }
            
            var duration = PresentationTimingConstants.LeaderDisappearDuration;
            var ease     = PresentationTimingConstants.LeaderDisappearEase;

            // Snaps to the on-screen point before sliding out. The image is hidden only when the
            // tween completes, so IsAppear stays true during the slide.
            figureTransform.position = figureOffsetPosition;

            var tweener = figureTransform.DOMove(figureOffscreenPosition, duration);
            tweener.SetEase(ease);
            tweener.OnComplete(() =>
            {
                FigureImage.gameObject.SetActive(false);
            });

            Presentation.Holder.Add(tweener);
            ActiveTweenPool.Instance.Add(figureTransform.GetHashCode(), tweener);
        }

        public bool IsAppear()
        {
            // Uses activeInHierarchy, so the result also turns false when a parent is inactive.
            return FigureImage.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Odin inspector button for trying the turn effect from the editor.
        /// </summary>
        [Sirenix.OdinInspector.Button("Play TurnEffect", ButtonSizes.Medium)]
        private void PlayTurnEffectDebug()
        {
            PlayTurnEffect();
        }
        
        public void StopIdleAnimation()
        {
            // Rewind sets the figure back to the tween's start scale and pauses it.
            // ResumeIdleAnimation restarts from that start. Both do nothing outside play mode or
            // when no idle tween is stored.
            if (!Application.isPlaying)
            {
                return;
            }
            
            var tween = ActiveTweenPool.Instance.FindTween(IdleTweenHashCode());
            if (tween != null)
            {
                tween.Rewind();   
            }
        }
        
        public void ResumeIdleAnimation()
        {
            if (!Application.isPlaying)
            {
                return;
            }
            
            var tween = ActiveTweenPool.Instance.FindTween(IdleTweenHashCode());
            if (tween != null)
            {
                tween.Restart();        
            }
        }

        public void PlaySpawn()
        {
            // Hides the figure, then plays back and front spawn effects on the figure at sorting
            // orders -11 and -9. After LeaderSpawnDuration it shows the figure.
            FigureImage.gameObject.SetActive(false);

            var originalMaterial = FigureImage.material;
            // The figure is shown with a fresh copy of this material, and _Slide rises from 0 to
            // 1.1 over 1 s.
            var spawnMaterial = BundleResources.Load<Material>("Materials/Ch_slot_OpponentLeader_Spawn");

            var slideValue = 0.0f;

            var seq = DOTween.Sequence();
            seq.AppendCallbackFix(() =>
            {
                EffectTool.PlayOnce("Prefabs/FX/Fx_DuelLeader_OpponentLeader_Spawn_Back", figureTransform,
                    true, initAction: (effect) =>
                    {
                        var sortingGroup = effect.GetOrAddComponent<SortingGroup>();
                        sortingGroup.sortingOrder = -11;
                    });
                EffectTool.PlayOnce("Prefabs/FX/Fx_DuelLeader_OpponentLeader_Spawn_Front", figureTransform,
                    true, initAction: (effect) =>
                    {
                        var sortingGroup = effect.GetOrAddComponent<SortingGroup>();
                        sortingGroup.sortingOrder = -9;
                    });
            });
            seq.AppendIntervalFix(PresentationTimingConstants.LeaderSpawnDuration);
            
            seq.AppendCallbackFix(() =>
            {
                FigureImage.material = new Material(spawnMaterial);
                FigureImage.material.SetFloat("_Slide", slideValue);
                FigureImage.gameObject.SetActive(true);
            });

            seq.Append(
                DOTween.To(() => slideValue,
                x =>
                {
                    slideValue = x;
                    FigureImage.material.SetFloat("_Slide", slideValue);
                },
                1.1f,
                1.0f)
            );
            // Puts a new copy of the material that was on the image at the start back on when the
            // sequence completes.
            seq.OnComplete(() =>
            {
                FigureImage.material = new Material(originalMaterial);
            });

            Presentation.Holder.Add(seq);
        }

        /// <summary>
        /// Created by InitiailzeImageBreakEffect and destroyed when its break timeline finishes.
        /// </summary>
        private GameObject figureImageBreak;

        [Sirenix.OdinInspector.Button("Play Damaged", ButtonSizes.Medium)]
        private void PlayDamagedDebug()
        {
            PlayDamaged();
        }

        [Sirenix.OdinInspector.Button("Play Appearance", ButtonSizes.Medium)]
        private void PlayAppearanceDebug()
        {
            PlayAppearance();
        }

        [Sirenix.OdinInspector.Button("Play Disappearance", ButtonSizes.Medium)]
        private void PlayDisappearanceDebug()
        {
            PlayDisappearance();
        }

        [Sirenix.OdinInspector.Button("Play Break", ButtonSizes.Medium)]
        private void PlayBreakDebug()
        {
            // Creates the break effect before playing it, which is the order PlayBreak needs.
            InitiailzeImageBreakEffect();
            PlayBreak();
        }

        public void PlayTurnEffect()
        {
            // Relies on the timeline and lens glow that InitializeImage created. The timeline is
            // reset and replayed from its start on each call and hides itself on completion; the
            // lens glow is only activated and played.
            turnEffectTimeline.gameObject.SetActive(true);
            turnEffectTimeline.Reset();
            turnEffectTimeline.SetOnComplete(() => { turnEffectTimeline.gameObject.SetActive(false); });
            turnEffectTimeline.Play();

            turnLensEffect.gameObject.SetActive(true);
            turnLensEffect.Play();
        }
    }
}
