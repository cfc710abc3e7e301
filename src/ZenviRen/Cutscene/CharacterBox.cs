/*
 * Builds and animates one cutscene panel that shows a character figure, a name label and a
 * background. Both public Initialize overloads feed a private Initialize, which sizes the box from
 * a template, parks it at a computed offscreen spot, and picks the background, name, figure
 * sprite, idle tween and face pivot. The template, offscreen position, Background wrapper and the
 * figure's looping idle tween are shared state; the tween is kept in ActiveTweenPool under the
 * figure image's hash code. Each Play and Change method locks CutsceneController under its own
 * string key and frees the same key when its tween completes. Initialize must run before any of
 * them, because they read that state.
 */
using System;
using System.Collections.Generic;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using static ZenviRen.DuelScene.BattlefieldBackground;
using ZenviRen.Localization;
using ZenviRen.Sound;
using static ZenviRen.UI.Modal.ModalModule;
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using SELRINOR.Network;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace ZenviRen.Cutscene
{
    public partial class CharacterBox : MonoBehaviour
    {
        /// <summary>
        /// Set by both Initialize paths and by ChangeCharacter. It keys the offset-data lookups,
        /// triggers the "Me" handling and is the card name sent to the about-character popup.
        /// </summary>
        public string Name { get; private set; }

        public RectTransform FigureTransform => figureImage.rectTransform;
        
        /// <summary>
        /// Created by the private Initialize as a child of the figure image, so it is null until
        /// then. GetSpeechBubbleOffset reads its world position.
        /// </summary>
        public RectTransform FacePivot { get; private set; }

        public Vector3 LocalCenterPosition
        {
            get
            {
                RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
                // X is always zero and Y is half the rect width. For example, a width of 400 gives
                // (0, 200, 0).
                return new Vector3(0f, rectTransform.rect.width * 0.5f);
            }
        }

        /// <summary>
        /// CurrentPlacement casts this value to CharacterBoxPlacement, so it also decides which
        /// corner the background anchors to.
        /// </summary>
        public int CharacterBoxIndex { get; set; }

        /// <summary>
        /// Written only by the card-based Initialize, ChangeImage and ChangeCharacter; the
        /// path-based Initialize leaves it unchanged.
        /// </summary>
        public CardDataImageResolution CharacterImageResolution { get; set; }

        private void Awake()
        {
            GameSystem.RegisterObject(this);
        }

        private void OnDestroy()
        {
            // Unregistering is skipped once GameSystem is no longer initialized, so destroying the
            // object during shutdown does not call into a torn-down system.
            if (GameSystem.IsInitialized)
            {
                GameSystem.UnregisterObject(this);
            }
        }

        /// <summary>
        /// Path-based setup with no card behind it, so the about-character button is hidden. A
        /// missing sprite falls back to the "Dummy" bundle sprite.
        /// </summary>
        public void Initialize(string name, string imagePath, CharacterBoxTemplateData template_)
        {
            aboutCharacterButton.SetActive(false);

            Name = name;

            int indexOfPath = name.IndexOf("\\");
            // The label key is the part of the name before the first backslash, while Name keeps
            // the whole string. For example, "Hero\Angry" gives the key "Hero"; a name with no
            // backslash is used in full.
            int aliasNameLength = indexOfPath == -1 ? name.Length : indexOfPath;

            Sprite image = BundleResources.Load<Sprite>(imagePath);
            if(image == null)
            {
                image = BundleResources.Load<Sprite>("Dummy");
            }

            Initialize(image, name.Substring(0, aliasNameLength), template_);
        }

        /// <summary>
        /// Card-based setup: the about-character button is wired to open the popup and shown. The
        /// loader also reports the file's image resolution, which is stored in
        /// CharacterImageResolution.
        /// </summary>
        public void Initialize(CardData cardData, CharacterBoxTemplateData template_)
        {
            aboutCharacterButton.onClick.AddListener(OnClickAboutCharacterButton);
            aboutCharacterButton.SetActive(true);

            Name = cardData.name;

            CardDataImageResolution imageResolution;
            Sprite image = AssetBundleManager.LoadCardAsset<Sprite>(cardData.name, "character", out imageResolution);
            CharacterImageResolution = imageResolution;

            Initialize(image, cardData.currentAliasKey, template_);
        }

        /// <summary>
        /// The template must be assigned before InitializeOffscreenPosition, which reads it. The
        /// box is then placed offscreen so that PlayAppearance can slide it in.
        /// </summary>
        private void Initialize(Sprite sprite, string aliasNameKey, CharacterBoxTemplateData template_)
        {
            var cboData = global::ZenviRen.Data.DB.CardDataRepository.FindCharacterBoxOffsetData(Name);

            template = template_;
            InitializeOffscreenPosition();

            RectTransform rect = gameObject.GetComponent<RectTransform>();
            rect.sizeDelta = template.Size;
            rect.localPosition = offscreenPosition;

            CharacterBoxBackgroundType bgType = template.BackgroundType;
            // The battlefield attempt runs only when the template asks for it; if no battlefield
            // sprite can be loaded, the box falls back to the card's offset-data color.
            if (bgType != CharacterBoxBackgroundType.BattlefieldBackground || !TrySetBGAsBattlefieldBackground())
            {
                ChangeToColorBackground(cboData.BackgroundColor);
            }

            nameText.font = FontManager.FindFont(LocalizationDataRepository.TargetLanguage, FontPurpose.Comics);
    
            // For "Me", the label shows the server user name when there is one, and otherwise the
            // translated alias key, as for every other name.
            if(Name == "Me")
            {
                ServerDataModule serverModule = GameSystem.FindModule<ServerDataModule>();
                if(!serverModule.UserName.IsNullOrEmpty())
                {
                    nameText.CheckDefaultFont().text = serverModule.UserName;
                }
                else
                {
                    nameText.SetTextTranslator(aliasNameKey);
                }
            }
            else
            {
                nameText.SetTextTranslator(aliasNameKey);
            }

            figureImage.sprite = sprite;
            // The figure is first sized to a fixed height, then scaled and positioned with the
            // large or small offset data chosen by the template.
            figureImage.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);

			SerializableVector2 figurePosition = template_.IsLargeType ? cboData.FigurePositionLarge : cboData.FigurePositionSmall;

			figureImage.rectTransform.localScale = template_.IsLargeType ? cboData.CharacterLargeScale.ToVector3() : cboData.CharacterSmallScale.ToVector3();
			figureImage.rectTransform.anchoredPosition = figurePosition;

			Tweener idleTween = CreateIdleTween(figureImage.rectTransform, figureImage.rectTransform.localScale);
			// The pool key is the figure image's hash code; ChangeImage, ChangeCharacter and
			// PlayTransformationAs look the tween up again by this same key.
			ActiveTweenPool.Instance.Add(figureImage.GetHashCode(), idleTween);

            string aliasName = Name;
            if(Name == "Me")
            {
                // For "Me", the face data is looked up under the player's avatar name, which the
                // call writes back into aliasName.
                AssetBundleManager.FindPlayerAvatarName(ref aliasName);
            }

            // Parenting the pivot to the figure makes it follow the figure's idle scaling, shake
            // and repositioning. The face position from the data is multiplied by the card ratio
            // to convert it to this image's units.
            FacePivot = new GameObject("Face Pivot").AddComponent<RectTransform>();
            FacePivot.SetParent(figureImage.transform);
            FacePivot.localPosition = CardDataRepository.FindCardViewFaceData(aliasName).FacePosition.ToVector2() * MagicNumbers.OLDTOCARD_RATIO;
            FacePivot.localRotation = Quaternion.identity;
            FacePivot.localScale = Vector3.one;
       }

        /// <summary>
        /// Tweens the figure's scale to the configured idle scale times startScale.x, yoyoing
        /// forever (-1 loops) with InOutQuad easing. For example, an idle scale of 1.05 and
        /// startScale.x of 0.8 give a target of 0.84. Only x is used, so a non-uniform start scale
        /// becomes uniform at the peak.
        /// </summary>
        private Tweener CreateIdleTween(RectTransform figure, Vector3 startScale)
        {
            float scale = CutsceneDataRepository.PresentationData.CharacterBoxIdleScale;
            float duration = CutsceneDataRepository.PresentationData.CharacterBoxIdleDuration;

            scale *= startScale.x;

            var idleTween = figure.DOScale(scale, duration).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);

            // Make different box's tweens do not align accurately
            idleTween.Goto(Random.Range(0f, duration), true);
            // The random Goto also starts playback, since its second argument is true.
            return idleTween;
        }

        /// <summary>
        /// Finds how far the box must travel from its template position along VanishingDirection to
        /// sit entirely past the canvas edge, and stores that point in offscreenPosition.
        /// </summary>
        private void InitializeOffscreenPosition()
        {
            Canvas parentCanvas = gameObject.GetComponentInParent<Canvas>();

            // Projected length of the parent canvas
            float projectedCanvasLength = 0.5f * Math.Abs(Vector3.Dot(template.VanishingDirection, parentCanvas.GetSize()));

            // Projected length of the CharacterBox
            float projectedBoxLength = Math.Abs(Vector3.Dot(template.VanishingDirection, template.Size));

            // Determine on fly StepLength
            // This step length should be adjusted dynamically progressed with the actual result
            float projectedStepLength = projectedBoxLength / 4f;

            // Take the projection of the CanvasLength to determine the minimum length of the offscreen position.
            float projectedBoxFromCenter = Math.Abs(Vector2.Dot(template.VanishingDirection, template.LocalPosition + template.RectCenter)) - 0.5f * projectedBoxLength;
            // The distance grows in steps of a quarter of the box length until the box's near edge
            // passes half the canvas length. For example, with direction (1,0), a 1920-wide canvas
            // (half is 960), a 400-wide box (step 100) and a center at x=500, the near edge is at
            // 300; the steps reach 1000 at sum=700. The do-while always takes at least one step.
            float sum = 0f;
            do
            {
                sum += projectedStepLength;
            } while(projectedBoxFromCenter + sum < projectedCanvasLength);

            offscreenPosition = template.LocalPosition + sum * template.VanishingDirection;
        }

        /// <summary>
        /// A null sprite is ignored and the current sprite is kept.
        /// </summary>
        public void ChangeBGSpriteTo(Sprite sprite)
        {
            if(sprite != null)
                Background.Image.ChangeSpriteTo(sprite);
        }

        public void ChangeBGColorTo(Color color)
        {
            Background.Image.ChangeColorTo(color);
        }

        /// <summary>
        /// Replaces the Background wrapper, but it still wraps the same backgroundImage component.
        /// </summary>
        public void ChangeToColorBackground(Color color)
        {
            Background = new CharacterBoxColorBackground(backgroundImage, color);
        }

        /// <summary>
        /// Leaves the background unchanged when no battlefield sprite is available. It does the
        /// same work as TrySetBGAsBattlefieldBackground but returns no result.
        /// </summary>
        public void ChangeToBattlefieldBackground()
        {
            Sprite image = GetBattlefieldBackgroundSprite();

            if (image != null)
            {
                Background = new CharacterBoxBattlefieldBackground(backgroundImage, image);
                ChangeBGColorTo(Color.white);
                OverlapBGCornerAndPlacement();
            }
        }

        public void ChangeToImageBackground(Sprite sprite)
        {
                Background = new CharacterBoxImageBackground(backgroundImage, sprite);
                ChangeBGColorTo(Color.white);
                OverlapBGCornerAndPlacement();
        }
        
		/// <summary>
		/// Cross-fades to a sprite loaded by path. A copy of the figure fades in at alpha 0→1 while
		/// the original fades out. When the fade completes, the original takes the sprite and the
		/// copy's size, the copy is destroyed, and the paused idle tween resumes. The lock is held
		/// until then.
		/// </summary>
		public void ChangeImage(string imagePath)
        {
            float fadeDuration = CutsceneDataRepository.PresentationData.CharacterBoxChangeImageDuration;

            CutsceneController.Lock("CharacterBox.ChangeImage");

            Tween idleTween = ActiveTweenPool.Instance.FindTween(figureImage.GetHashCode());
            idleTween.Pause();

            Sprite sprite = BundleResources.Load<Sprite>(imagePath);
            if(sprite == null)
            {
                sprite = AssetBundleManager.LoadCardAsset<Sprite>("Dummy", "character");
            }

            // Taken from the current global resolution setting rather than reported by the loader.
            CharacterImageResolution = CardDataImageInfo.CurrentImageResolution;

            // Instantiate clones the figure's whole GameObject, including its children, under the
            // same parent, so the copy starts at the same position and scale.
            Image newImage = Instantiate(figureImage, figureImage.transform.parent);
            newImage.sprite = sprite;
            newImage.SetNativeSize();
            newImage.color = new Color(1, 1, 1, 0);

            newImage.DOFade(1f, fadeDuration).SetEase(Ease.Linear);

            Tweener tweener = figureImage.DOFade(0f, fadeDuration).SetEase(Ease.Linear);
            tweener.OnComplete(() =>
            {
                figureImage.sprite = sprite;
                figureImage.color = Color.white;

                figureImage.rectTransform.sizeDelta = newImage.rectTransform.sizeDelta;
                
                Destroy(newImage.gameObject);
                idleTween.Play();

                CutsceneController.Free("CharacterBox.ChangeImage");
            });
        }

        /// <summary>
        /// Switches to another card with a cross-fade. The background color tweens only when the
        /// background is the color type, and the label is retyped with DOText. The old idle tween
        /// is killed rather than paused because the figure's scale changes; a new one is built from
        /// the new scale once the fade completes.
        /// </summary>
        public void ChangeCharacter(EvtaRel.Data.CardData cardData)
        {
            float fadeDuration = CutsceneDataRepository.PresentationData.CharacterBoxChangeImageDuration;

            CutsceneController.Lock("CharacterBox.ChangeCharacter");

            Name = cardData.name;

            var cboData = CardDataRepository.FindCharacterBoxOffsetData(cardData.name);
            if (Background.BackgroundType() == CharacterBoxBackgroundType.Color)
            {
                Background.Image.ImageComponent.DOColor(cboData.BackgroundColor, fadeDuration).SetEase(Ease.Linear);
            }

            // Fade out the name and change the text
            string changedNameText = LocalizationDataRepository.TranslateText(cardData.currentAliasKey);
            nameText.DOText(changedNameText, fadeDuration).SetEase(Ease.Linear);

            // Uses the new Name directly, so the "Me" avatar-name lookup from Initialize does not
            // apply here.
            FacePivot.localPosition = CardDataRepository.FindCardViewFaceData(Name).FacePosition.ToVector2() * MagicNumbers.OLDTOCARD_RATIO;

            // Stop using old figure idle tween
            Tween idleTween = ActiveTweenPool.Instance.FindTween(figureImage.GetHashCode());
            idleTween.Kill();

            // Create new figure idel tween
            SerializableVector2 figurePosition = template.IsLargeType ? cboData.FigurePositionLarge : cboData.FigurePositionSmall;
            Vector3 figureScale = template.IsLargeType ? cboData.CharacterLargeScale.ToVector3() : cboData.CharacterSmallScale.ToVector3();           

            // Load new sprite
            CardDataImageResolution fileImageResolution;
            Sprite sprite = AssetBundleManager.LoadCardAsset<Sprite>(cardData.name, "character", out fileImageResolution);
            CharacterImageResolution = fileImageResolution;

            // The copy is sized and placed at the new figure position at once. The original takes
            // that position, size and scale only when its fade-out completes.
            Image newImage = Instantiate(figureImage, figureImage.transform.parent);
            newImage.sprite = sprite;
            newImage.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);
            newImage.rectTransform.anchoredPosition = figurePosition;
            newImage.color = new Color(1, 1, 1, 0);

            newImage.DOFade(1f, fadeDuration).SetEase(Ease.Linear);

            Tweener tweener = figureImage.DOFade(0f, fadeDuration).SetEase(Ease.Linear);
            tweener.OnComplete(() =>
            {
                figureImage.rectTransform.anchoredPosition = figurePosition;
                figureImage.rectTransform.sizeDelta = newImage.rectTransform.sizeDelta;
                figureImage.rectTransform.localScale = figureScale;

                figureImage.sprite = sprite;
                figureImage.color = Color.white;

                Destroy(newImage.gameObject);

                Tweener idle = CreateIdleTween(figureImage.rectTransform, figureScale);
                ActiveTweenPool.Instance.Add(figureImage.GetHashCode(), idle);

                CutsceneController.Free("CharacterBox.ChangeCharacter");
            });

            // Call fx when it was pantora appear's trigger(Loki)
            if(cardData.name.Equals("LokiLaufeyson"))
            {
                EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_LokiGlow_01", transform, true, 
                    (effect => {
                    RectTransform rect = effect.GetComponent<RectTransform>();
                    rect.anchoredPosition = Vector3.zero;
                    rect.localRotation = Quaternion.identity;
                    rect.localScale = Vector3.one;
                }));

                EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_LokiGlow_FigureFront", figureImage.transform.parent, true,
                    (effect => {
                    RectTransform rect = effect.GetComponent<RectTransform>();
                    rect.anchoredPosition = Vector3.zero;
                    rect.localRotation = Quaternion.identity;
                    rect.localScale = Vector3.one;
                }));
            }
        }

        public void ResizeBGTo(Vector2 size)
        {
            Background.Image.ResizeTo(size);
        }

        public CharacterBoxPlacement CurrentPlacement()
        {
            // An index outside the enum's defined values falls back to LeftTop.
            if(Enum.IsDefined(typeof(CharacterBoxPlacement), CharacterBoxIndex))
            {
                return (CharacterBoxPlacement)CharacterBoxIndex;
            }
            else
            {
                return CharacterBoxPlacement.LeftTop;
            }
        }

        /// <summary>
        /// Morphs the box into another template. The box's size and local Y tween together, so X is
        /// not animated, and the figure moves to the new offset position. The figure's scale tweens
        /// only when the large/small class changes. In that case the idle tween is killed and
        /// rebuilt from the new scale; otherwise it is paused and resumed. The template and
        /// offscreen position are replaced at once.
        /// </summary>
        public void PlayTransformationAs(CharacterBoxTemplateData template_)
        {
            float transitionDuration = CutsceneDataRepository.PresentationData.CharacterBoxTransformDuration;
            Ease transitionEase = CutsceneDataRepository.PresentationData.CharacterBoxTransformEase;

            CutsceneController.Lock("CharacterBox.PlayTransformationAs");

            // This must be computed before the template field is overwritten on the next line.
            bool sameSizeTemplate = template_.IsLargeType == template.IsLargeType;

            template = template_;
            InitializeOffscreenPosition();

            var cboData = CardDataRepository.FindCharacterBoxOffsetData(Name);

            RectTransform rect = gameObject.GetComponent<RectTransform>();

            Tween idleTween = ActiveTweenPool.Instance.FindTween(figureImage.GetHashCode());
            if (sameSizeTemplate)
            {
                // Pause current tween, play after transformation is done.
                idleTween.Pause();
            }
            else
            {
                idleTween.Kill();
            }

            // To prevent click sound when user touch the character during In-Game Cutscene
            aboutCharacterButton.enabled = false;

            Sequence sequence = DOTween.Sequence();
            // Join on a fresh sequence makes every tween run in parallel; the transform ease is
            // applied only to the Y move.
            sequence.Join(rect.DOSizeDelta(template_.Size, transitionDuration));
            sequence.Join(rect.DOLocalMoveY(template_.LocalPosition.y, transitionDuration).SetEase(transitionEase));

            // The two branches differ only in taking the large or the small offset position and
            // scale.
            if (template_.IsLargeType)
            {
                SerializableVector2 figurePosition = cboData.FigurePositionLarge;
                Vector3 figureScale = cboData.CharacterLargeScale.ToVector3();

                if (!sameSizeTemplate)
                {
                    sequence.Join(figureImage.rectTransform.DOScale(figureScale, transitionDuration));
                }

                sequence.Join(figureImage.rectTransform.DOAnchorPos((Vector2)figurePosition, transitionDuration));
                // The button is re-enabled and the lock freed only after the whole sequence
                // completes.
                sequence.OnComplete(() =>
                {
                    if (sameSizeTemplate)
                    {
                        idleTween.Play();
                    }
                    else
                    {
                        var idle = CreateIdleTween(figureImage.rectTransform, figureScale);
                        ActiveTweenPool.Instance.Add(figureImage.GetHashCode(), idle);
                    }

                    // Enable event again
                    aboutCharacterButton.enabled = true;

                    CutsceneController.Free("CharacterBox.PlayTransformationAs");
                });
            }
            else
            {
                SerializableVector2 figurePosition = cboData.FigurePositionSmall;
                Vector3 figureScale = cboData.CharacterSmallScale.ToVector3();

                if (!sameSizeTemplate)
                {
                    sequence.Join(figureImage.rectTransform.DOScale(figureScale, transitionDuration));
                }

                sequence.Join(figureImage.rectTransform.DOAnchorPos((Vector2)figurePosition, transitionDuration));
                sequence.OnComplete(() =>
                {
                    if (sameSizeTemplate)
                    {
                        idleTween.Play();
                    }
                    else
                    {
                        var idle = CreateIdleTween(figureImage.rectTransform, figureScale);
                        ActiveTweenPool.Instance.Add(figureImage.GetHashCode(), idle);
                    }

                    // Enable event again
                    aboutCharacterButton.enabled = true;

                    CutsceneController.Free("CharacterBox.PlayTransformationAs");
                });
            }
        }

        /// <summary>
        /// Snaps the box to its offscreen position, then slides it to the template position. The
        /// lock and the disabled button last until the slide ends. The sound starts right away and
        /// does not wait for the tween.
        /// </summary>
        public void PlayAppearance()
        {
            float lengthOn = CutsceneDataRepository.PresentationData.CharacterBoxAppearDuration;
            Ease ease = CutsceneDataRepository.PresentationData.CharacterBoxAppearEase;

            // Avoid clicking to block button(Prevent affecting subsequent cutscene actions)
            CutsceneController.Lock("CharacterBox.PlayAppearance");

            // To prevent click sound when user touch the character during In-Game Cutscene
            aboutCharacterButton.enabled = false;

            transform.localPosition = offscreenPosition;

            Tweener tweener = transform.DOLocalMove(template.LocalPosition, lengthOn);
            tweener.SetEase(ease);
            tweener.OnComplete(() =>
            {
                // Enable event again
                aboutCharacterButton.enabled = true;

                // Release clicking block
                CutsceneController.Free("CharacterBox.PlayAppearance");
            });

            SoundModule.PlaySoundGroup("UI_Comicbook_turn");
        }

        /// <summary>
        /// Snaps the box to the template position and slides it offscreen with InQuart easing. On
        /// completion the lock is freed and the GameObject is destroyed, so the box cannot be used
        /// again afterwards.
        /// </summary>
        public void PlayDisappearance()
        {            
            float lengthOn = CutsceneDataRepository.PresentationData.CharacterBoxDisappearDuration;
            Ease ease = CutsceneDataRepository.PresentationData.CharacterBoxDisappearEase;

            CutsceneController.Lock("CharacterBox.PlayDisappearance");

            // To prevent click sound when user touch the character during In-Game Cutscene
            aboutCharacterButton.enabled = false;

            transform.localPosition = template.LocalPosition;

            Tweener tweener = transform.DOLocalMove(offscreenPosition, lengthOn);
            tweener.SetEase(Ease.InQuart);
            tweener.OnComplete(() =>
            {
                // Release clicking block
                CutsceneController.Free("CharacterBox.PlayDisappearance");

                Destroy(gameObject);
            });
        }

        public void PlayDamaged()
        {
            float damageAnimationDuration = CutsceneDataRepository.PresentationData.CharacterBoxHitDuration;
            float strength = CutsceneDataRepository.PresentationData.CharacterBoxHitStrength;

            CutsceneController.Lock("CharacterBox.PlayDamaged");

            // In DOTween's arguments, 10 is the vibrato, 90 the randomness, false turns off
            // snapping and true fades the shake out; strength applies only on X and Y.
            figureImage.rectTransform.DOShakePosition(damageAnimationDuration, new Vector3(strength, strength, 0), 10, 90, false, true);

            Sequence colorSequence = DOTween.Sequence();
            // Each color step takes a third of the duration, so a 0.6 s hit runs red, yellow and
            // back to white in 0.2 s each. The shake lasts the full duration, so both end
            // together.
            colorSequence.Append(figureImage.DOColor(Color.red, damageAnimationDuration/3));
            colorSequence.Append(figureImage.DOColor(Color.yellow, damageAnimationDuration/3));
            colorSequence.Append(figureImage.DOColor(Color.white, damageAnimationDuration/3));

            colorSequence.OnComplete(() =>
            {
                // Release clicking block
                CutsceneController.Free("CharacterBox.PlayDamaged");
            });
        }

        /// <summary>
        /// Pauses the controller's auto-continue timer and its flash-message tween before opening
        /// the popup, and restores them when the popup closes. The flag records whether the flash
        /// tween was actually playing, so only a tween paused here is resumed. The timer is resumed
        /// whenever it is present.
        /// </summary>
        public void OnClickAboutCharacterButton()
        {
            bool flashTweenPaused = false;
            var cutsceneController = GameSystem.FindModule<CutsceneController>();
            if (cutsceneController != null)
            {
                if (cutsceneController.AutoContinueTimer != null)
                {
                    cutsceneController.AutoContinueTimer.Pause();
                }
                if (cutsceneController.FlashMessageTween != null)
                {
                    if (cutsceneController.FlashMessageTween.IsPlaying())
                    {
                        cutsceneController.FlashMessageTween.Pause();
                        flashTweenPaused = true;
                    }
                }
            }

            // Modal popup
            var command = new OpenAboutCharacter();
            command.CardName = Name;
            command.IsRelativeCardPopup = true;
            command.OnCloseAction = () => {
                if (cutsceneController != null)
                {
                    if (cutsceneController.AutoContinueTimer != null)
                    {
                        cutsceneController.AutoContinueTimer.Play();
                    }
                    if (cutsceneController.FlashMessageTween != null)
                    {
                        if (flashTweenPaused == true)
                        {
                            cutsceneController.FlashMessageTween.Play();
                        }
                    }
                }
            };
            command.Dispatch();
        }
        
        /// <summary>
        /// Mask parents the effect to the figure's parent and Figure to the figure itself. Any
        /// other value returns without playing anything.
        /// </summary>
        public void PlayEffectInsideBox(string effectPath, EffectParent parent, Vector2 position, bool muteSound)
        {
            Transform parentTransform = null;

            switch(parent)
            {
                case EffectParent.Mask:
                {
                    parentTransform = figureImage.transform.parent;
                    break;
                }
                case EffectParent.Figure:
                {
                    parentTransform = figureImage.transform;
                    break;
                }
            }

            if(parentTransform == null)
            {
                return;
            }

            GameObject effectObj = EffectTool.PlayOnce(effectPath, parentTransform, true, muteSound:muteSound);
            RectTransform rect = effectObj.GetComponent<RectTransform>();
            rect.anchoredPosition = position;
            // Moving the effect to the last sibling makes Unity UI draw it above the other
            // children of that parent.
            effectObj.transform.SetAsLastSibling();
        }
        
        /// <summary>
        /// Returns the face pivot's position in the box's local space, pushed by SpeechBubbleOffset
        /// toward the screen center. If there is no main camera, the first camera in
        /// Camera.allCameras is used instead.
        /// </summary>
        public Vector3 GetSpeechBubbleOffset()
        {
            Camera mainCam = Camera.main;
            if (mainCam == null)
            {
                mainCam = Camera.allCameras[0];
            }
            Vector3 viewport = mainCam.WorldToViewportPoint(FacePivot.position);
            // Shifts the viewport point so that the screen center is zero and each axis runs from
            // -0.5 to 0.5.
            viewport -= new Vector3(0.5f, 0.5f);
            
            var figureOffset = PresentationDataRepository.Data.Common.SpeechBubbleOffset;
            // X points opposite the face's horizontal side; Mathf.Sign returns 1 at exactly zero.
            // Y is -1 for large templates and +1 for small ones. For example, a face at viewport x
            // 0.8 becomes 0.3, giving x -1, which pushes the bubble left.
            Vector2 toCenter = -new Vector2(Mathf.Sign(viewport.x), template.IsLargeType ? 1f : -1f);
            
            return transform.InverseTransformPoint(FacePivot.position) + Vector3.Scale(toCenter, figureOffset);
        }

        public void ControlGrayScale(bool isOn)
        {
            // The default GetComponentsInChildren call skips inactive children, so their effects
            // keep their current grayscale state.
            UIEffect[] effects = gameObject.GetComponentsInChildren<UIEffect>();
            foreach(UIEffect effect in effects)
            {
                effect.UseGrayscale = isOn;
            }
        }

        /// <summary>
        /// Rebuilds the "FxRoot" child's overlays on every call, clearing it first. A flag list
        /// whose count differs from the card's fx count logs an error and leaves the root empty.
        /// Otherwise one prefab instance is made for each enabled index, and each fx path is split
        /// into the two arguments of LoadCardAsset. Each overlay is sized like the figure, uses the
        /// data's blend mode and sits at the figure's world position.
        /// </summary>
        public void SetCardFx(string cardName, List<bool> fxUseList)
        {
            GameObject fx = gameObject.FindChildByName("FxRoot");
            fx.transform.ClearChildren();

            CardViewData cvd = CardDataRepository.FindCardDetailViewData(cardName);
            if(cvd.Fx != null)
            {
                GameObject fxObj = BundleResources.Load<GameObject>("Prefabs/Cutscene/CharacterBox_FX");
                if(fxUseList.Count != cvd.FxCount)
                {
                    Debug.LogError($"{cardName}의 fx 데이터 숫자가 맞지 않습니다");
                    return;
                }

                for(var index = 0; index < cvd.Fx.Length; ++index)
                {
                    if(fxUseList[index] == false)
                    {
                        continue;
                    }

                    CardViewFxData viewFxData = cvd.Fx[index];

                    GameObject newObj = GameObject.Instantiate(fxObj, fx.transform);

                    var newImage = newObj.GetComponent<Image>();
                    string[] paths = viewFxData.Path.Split(Separator.DIRECTORY_SEPARATORS);
                    newImage.sprite = AssetBundleManager.LoadCardAsset<Sprite>(paths[0], paths[1]);
                    newImage.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);

                    var newUiEffect = newObj.GetComponent<UIEffect>();
                    newUiEffect.BlendMode = viewFxData.BlendMode;

                    newObj.transform.position = figureImage.transform.position;
                }
            }
        }

        /// <summary>
        /// Returns true only when a battlefield sprite was found and applied. The caller falls back
        /// to a color background on false.
        /// </summary>
        private bool TrySetBGAsBattlefieldBackground()
        {
            Sprite image = GetBattlefieldBackgroundSprite();

            if (image != null)
            {
                Background = new CharacterBoxBattlefieldBackground(backgroundImage, image);
                ChangeBGColorTo(Color.white);
                OverlapBGCornerAndPlacement();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when there is no duel module, no current background data, or the sprite
        /// fails to load.
        /// </summary>
        private Sprite GetBattlefieldBackgroundSprite()
        {
            DuelSceneMainModule mainModule = GameSystem.FindModule<DuelSceneMainModule>();
            if (mainModule != null)
            {
                TextureData bgData = mainModule.Background.CurrentBackgroundData;
                if (bgData != null)
                {
                    Sprite sprite = LoadDefaultBGSpriteFrom(bgData);
                    if (sprite != null)
                    {
                        return sprite;
                    }
                }
            }
            return null;
        }

        private Sprite LoadDefaultBGSpriteFrom(TextureData bgTextureData)
        {
            Sprite sprite = BundleResources.Load<Sprite>(bgTextureData.defaultCharacterBoxBackgroundPath);
            return sprite;
        }

        private void AlignBGAnchorAsPlacement()
        {
            CharacterBoxPlacement currentPlacement = CurrentPlacement();
            Background.Image.AlignAnchorAs(currentPlacement);
        }

        /// <summary>
        /// The size is the texture size times BG_SCALE_UP_FACTOR. Anchors are aligned to the
        /// placement corner before resizing, so the image grows out from that corner.
        /// </summary>
        private void OverlapBGCornerAndPlacement()
        {
            Vector2 size = Background.Image.TextureSize() * BG_SCALE_UP_FACTOR;
            AlignBGAnchorAsPlacement();
            ResizeBGTo(size);
            ChangeBGColorTo(Color.white);
        }
    }
}
