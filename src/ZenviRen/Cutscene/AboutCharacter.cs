/*
 * Builds and animates a detail popup for one card. Initialize loads the card data and creates an
 * illustration card view under CharacterGroup, scaled to cover the canvas. It then fills in the
 * texts, logo, synergy icon, share and save helpers and the optional relations list before calling
 * Open. GetOpenSequence may fly a copy of the matching dialogue figure onto the card, then fades
 * the canvas group in and shows a speech bubble. GetCloseSequence shrinks the character and fades
 * out, waiting for the bubble to disappear first. Three tab toggles switch between info, relations
 * and image views by tweening group heights; they share tabIndex, the measured heights and one
 * tween slot in ActiveTweenPool.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using ZenviRen;
using static ZenviRen.Data.DB;
using ZenviRen.UI;
using ZenviRen.Localization;
using EvtaRel.Data;
using SELRINOR.Network;
using ZenviRen.Sound;
using ZenviRen.AssetBundle;
using ZenviRen.UI.StateSelector;

namespace ZenviRen.Cutscene
{
	public partial class AboutCharacter : BasePopup
	{
		/// <summary>
		/// The x value is multiplied by the sign of the face position in GetOpenSequence, so with
		/// -170 the bubble sits on the side opposite the face.
		/// </summary>
		[SerializeField] private Vector2 speechBubbleLocalPosition = new Vector2(-170f, 60);

		/// <summary>
		/// Time for the copied dialogue figure to fly onto the card; the open sequence also waits
		/// this long before fading the popup in.
		/// </summary>
		[SerializeField] private float popupDuration = 0.35f;
		[SerializeField] private Ease popupEase = Ease.InExpo;
		/// <summary>
		/// Used both for the canvas fade-in and for fading out the flying copy once it lands.
		/// </summary>
		[SerializeField] private float appearDuration = 0.2f;
		/// <summary>
		/// Length of the close-time scale and fade tweens.
		/// </summary>
		[SerializeField] private float disappearDuration = 0.3f;
		/// <summary>
		/// Factor applied to the character's current local scale on close, so the character shrinks
		/// to 90% by default.
		/// </summary>
		[SerializeField] private float disappearScaleTweenValue = 0.9f;
		/// <summary>
		/// Fade-in time of the flying copy; its half and quarter are used as delays.
		/// </summary>
		[SerializeField] private float fadeDuration = 0.1f;

		/// <summary>
		/// Its alpha is set to 0 at the start of opening and faded to 1 after the optional fly-in.
		/// </summary>
		[SceneObject("./")] private CanvasGroup canvasGroup;

		[SceneObject("./CharacterInfoList/AliasText")]
		private Text aliasNameText;

		[SceneObject("./CharacterInfoList/RealNameGroup/TitleBg/RealNameText")]
		private Text realNameText;

		[SceneObject("./CharacterInfoList/BriefIntroductionText")]
		private Text summaryText;

		[SceneObject("./CharacterInfoList//BaseOfOperationGroup/BaseOfOperationText")]
		private Text siteText;

		[SceneObject("./CharacterInfoList/PowersGroup/PowersText")]
		private Text powersText;

		[SceneObject("./TouchToClose")] private Button closeArea;

		[SceneObject("./")]
		private StateSelector_V3 stateSelector;

		[SceneObject("./Button_DownloadHQ")] private Button downloadHqButton;

		[SceneObject("./Text_ArtBy")] private Text artByText;

		[Injection] private AssetBundleModule assetBundleModule;

		/// <summary>
		/// cardView is the instance built from this prefab; characterTransform is its "Character"
		/// child, the target of both the fly-in and the close shrink.
		/// </summary>
		private CardView cardViewPrefab;
		private CardView cardView;
		private Transform characterTransform;

		private bool hideSpeechBubble;

		/// <summary>
		/// Cover factor from Initialize; GetOpenSequence also uses it to map face offsets into
		/// popup space.
		/// </summary>
		private float scale;
		private CardData cardData;

		[SceneObject("./TabUIGroup/TabUI/TabMenu_Skyblue40_#0")]
		private Toggle characterTabButton0;

		[SceneObject("./TabUIGroup/TabUI/TabMenu_Skyblue40_#1")]
		private Toggle characterTabButton1;

		[SceneObject("./TabUIGroup/TabUI/TabMenu_Skyblue40_#2")]
		private Toggle viewImageTabButton2;

		[SceneObject("./RelativeCardsScrollRect")]
		private ScrollRect relativeScrollRect;

		[SceneObject("./RelationGroupSample")] private RelativeGroupSample relativeGroupSample;

		[SceneObject("./Button_Share")] private Button shareButton;
		[SceneObject("./Button_Download")] private Button downloadButton;
		[SceneObject("./CaptureGroup/Text_Alias")] private Text captureAliasText;
		[SceneObject("./CaptureGroup/Text_ArtBy")] private Text captureArtByText;
		[SceneObject("./Logo")] private StateSelector_V3 logoSelector;
		[SceneObject("./SynergyIcon")] private StateSelector_V3 synergyIconSelector;

		/// <summary>
		/// Measured or computed heights that the tab handlers tween back to when their view is
		/// shown.
		/// </summary>
		private float relativeScrollHeight;
		private float baseOfOperationGroupHeight;
		private float powersGroupHeight;
		/// <summary>
		/// Starts at 0 (the info view), so selecting the info tab first does nothing until another
		/// tab has been chosen.
		/// </summary>
		private int tabIndex;


		public void Initialize(string cardName, bool hideSpeechBubble, bool isRelativeCardPopup,
			UnityEngine.Events.UnityAction onCloseAction_ = null)
		{
			// The optional callback is chained onto OnClose; a null argument adds a handler that
			// does nothing.
			OnClose += () =>
			{
				if (onCloseAction_ != null)
				{
					onCloseAction_();
				}
			};

			this.hideSpeechBubble = hideSpeechBubble;

			// Every bubble graphic stops catching raycasts; clicks on the bubble text are enabled
			// again later through TextRaycastTarget.
			var graphics = speechBubble.GetComponentsInChildren<Graphic>();
			foreach (var graphic in graphics)
			{
				graphic.raycastTarget = false;
			}

			// make chracter part
			var groupTm = transform.FindChildByName("CharacterGroup");
			// Clears children left from earlier setup. Destroy only takes effect at the end of the
			// frame, so the index loop still visits every child.
			for (int i = 0; i < groupTm.childCount; i++)
			{
				Destroy(groupTm.GetChild(i).gameObject);
			}

			// Holds the canvas size as a vector, despite its name.
			var rectTransform = gameObject.GetComponentInParent<Canvas>().GetSize();
			cardData = CardDataRepository.GetCardData(cardName);
			cardViewPrefab = BundleResources.Load<CardView>("Prefabs/UI/Card/CARD_Illust");
			cardView = Instantiate(cardViewPrefab, groupTm).GetComponent<CardView>();
			cardView.Set(cardData, 1);

			characterTransform = cardView.transform.Find("Character");

			var cardRectTransform = cardView.GetComponent<RectTransform>();
			// Takes the larger of the two ratios so the card covers the canvas. For example, a
			// 1080x1920 canvas and a 600x900 card give 2.13 for height and 1.8 for width; 2.13 is
			// kept and the card grows to about 1280x1920.
			scale = rectTransform.y / cardRectTransform.sizeDelta.y;
			var _scale = rectTransform.x / cardRectTransform.sizeDelta.x;
			scale = _scale > scale ? _scale : scale;
			cardRectTransform.sizeDelta *= scale;

			// movie logo
			SetMovieLogo(cardData);
			InitializeTab();
			SetArtistInfo();

			SetCharacterInfoList();

			SetIllustInfo();

			SetSynergyIcon(cardData);

			// The relations tab stays hidden unless SetRelativeCharacter finds at least one group.
			characterTabButton1.SetActive(false);

			// A popup opened for a related card skips the relations list.
			if (isRelativeCardPopup == false)
			{
				SetRelativeCharacter();
			}

			// Heights are read after a fixed update, once layout has sized the groups filled
			// above.
			Chore.Create(CalcInfoHeight).Execute();
			
			// Open comes last, so cardData, scale and characterTransform are set before the
			// opening animation needs them.
			Open();
		}

		private void InitializeTab()
		{
			// Info tab: restores the measured heights of the base and powers groups and collapses
			// the relations scroll. Reselecting the current tab is ignored.
			characterTabButton0.onValueChanged.AddListener((value) =>
			{
				if (value && tabIndex != 0)
				{
					stateSelector.Set("AboutCharacterMode");
					CalcScrollHeight();
					// Kills the previous height sequence stored under the scroll rect's hash, so
					// two sequences never tween the same sizes at once.
					ActiveTweenPool.Instance.Kill(relativeScrollRect.GetHashCode(), false);
					viewIllustButtonGruop.SetActive(false);
					bubbleGroup.SetActive(true);
					downloadHqButton.SetActive(assetBundleModule.IsNeedDownloadAdditional());
					// Coming from the image tab, heights snap in 0.001 s instead of animating over
					// 0.2 s.
					var _duration = tabIndex == 2 ? 0.001f : 0.2f;
					var seq = DOTween.Sequence();

					seq.Join(GetHeightTween(baseOfOperationGroup, baseOfOperationGroupHeight, _duration, Ease.InQuad,
						true));
					seq.Join(GetHeightTween(powersGroup, powersGroupHeight, _duration, Ease.InQuad, true));
					seq.Join(GetHeightTween(relativeScrollRect.gameObject, 0f, _duration, Ease.InQuad, true));
					seq.Play();

					ActiveTweenPool.Instance.Add(relativeScrollRect.GetHashCode(), seq);

					tabIndex = 0;
				}
			});
			// Relations tab: the reverse of the info tab. It collapses both info groups and grows
			// the scroll to the height just computed by CalcScrollHeight.
			characterTabButton1.onValueChanged.AddListener((value) =>
			{
				if (value && tabIndex != 1)
				{
					stateSelector.Set("AboutCharacterMode");
					CalcScrollHeight();
					ActiveTweenPool.Instance.Kill(relativeScrollRect.GetHashCode(), false);
					viewIllustButtonGruop.SetActive(false);
					bubbleGroup.SetActive(false);
					downloadHqButton.SetActive(false);
					var _duration = tabIndex == 2 ? 0.001f : 0.2f;
					var seq = DOTween.Sequence();

					seq.Join(GetHeightTween(baseOfOperationGroup, 0f, _duration, Ease.OutQuad, true));
					seq.Join(GetHeightTween(powersGroup, 0f, _duration, Ease.OutQuad, true));
					seq.Join(GetHeightTween(relativeScrollRect.gameObject, relativeScrollHeight, _duration, Ease.OutQuad,
						true));
					seq.Play();

					ActiveTweenPool.Instance.Add(relativeScrollRect.GetHashCode(), seq);

					tabIndex = 1;
				}
			});
			// Image tab: changes state and button visibility only. It leaves group heights as they
			// were and writes the art credit to both the visible and the capture label.
			viewImageTabButton2.onValueChanged.AddListener((value) =>
			{
				if (value && tabIndex != 2)
				{
					stateSelector.Set("CopyrightMode");
					downloadHqButton.SetActive(assetBundleModule.IsNeedDownloadAdditional());
					viewIllustButtonGruop.SetActive(true);
					if (cardData.artist.IsNullOrEmpty())
					{
						artByText.text = string.Empty;
						captureArtByText.text = string.Empty;
					}
					else
					{
						artByText.text = $"Art by {cardData.artist}";
						captureArtByText.text = $"Art by {cardData.artist}";
					}

					tabIndex = 2;
				}
			});
		}

		private void SetArtistInfo()
		{
			// The button is visible only while an additional download is needed.
			downloadHqButton.SetActive(assetBundleModule.IsNeedDownloadAdditional());
			downloadHqButton.onClick.AddListener(() =>
			{
				// Disabled while downloading so it can't be pressed again. The first callback
				// hides it. The second checks that the button still exists, because a destroyed
				// Unity object compares equal to null, then restores its visibility and
				// interactivity.
				downloadHqButton.interactable = false;
				Chore.Execute(assetBundleModule.DownloadAdditional(() => { downloadHqButton.SetActive(false); },
					() =>
					{
						if (downloadHqButton == null)
						{
							return;
						}
						downloadHqButton.SetActive(assetBundleModule.IsNeedDownloadAdditional());
						downloadHqButton.interactable = true;
					})
				);
			});
		}

		private void SetCharacterInfoList()
		{
			var cardName = cardData.name;
			var nextFont =
				FontManager.FindFont(LocalizationDataRepository.TargetLanguage, FontPurpose.Comics);

			// Korean keeps the prefab's fonts; every other language switches all five labels to
			// that language's Comics font.
			if (LocalizationDataRepository.TargetLanguage != Language.Korean)
			{
				aliasNameText.font = nextFont;
				realNameText.font = nextFont;
				summaryText.font = nextFont;
				siteText.font = nextFont;
				powersText.font = nextFont;
			}

			aliasNameText.SetActive(true);
			// The visible alias is translated from its key, while the capture label gets
			// originalAlias untranslated.
			aliasNameText.SetTextTranslator(cardData.currentAliasKey);
			captureAliasText.text = cardData.originalAlias;

			// For the player's own character, the alias is replaced by the server user name when
			// that name is not empty.
			if (LeaderDataRepository.IsPlayerCharacterName(cardName))
			{
				var serverDataModule = GameSystem.FindModule<ServerDataModule>();
				if (!serverDataModule.UserName.IsNullOrEmpty())
				{
					aliasNameText.CheckDefaultFont().text = serverDataModule.UserName;
				}
			}

			// Each optional section is shown only when its key exists in the localization data.
			// CalcInfoHeight checks the same keys, so hidden groups get a height of 0.
			if (LocalizationDataRepository.Contains(cardData.realNameKey))
			{
				realNameGroup.SetActive(true);
				realNameText.SetTextTranslator(cardData.realNameKey);
			}
			else
			{
				realNameGroup.SetActive(false);
			}

			if (LocalizationDataRepository.Contains(cardData.summaryKey))
			{
				summaryText.SetActive(true);
				summaryText.SetTextTranslator(cardData.summaryKey);
			}
			else
			{
				summaryText.SetActive(false);
			}

			if (LocalizationDataRepository.Contains(cardData.siteKey))
			{
				baseOfOperationGroup.SetActive(true);
				siteText.SetTextTranslator(cardData.siteKey);
			}
			else
			{
				baseOfOperationGroup.SetActive(false);
			}

			if (LocalizationDataRepository.Contains(cardData.powersKey))
			{
				powersGroup.SetActive(true);
				powersText.SetActive(true);
				powersText.SetTextTranslator(cardData.powersKey);
			}
			else
			{
				powersGroup.SetActive(false);
				powersText.SetActive(false);
			}
		}

		/// <summary>
		/// After the HQ download finishes, this refreshes the download, share and save buttons.
		/// </summary>
		[Handler]
		private void OnDownloadHqComplete(AssetBundleModule.DownloadAdditionalComplete msg)
		{
			SetIllustInfo();
		}

		private void SetIllustInfo()
		{
			downloadHqButton.SetActive(assetBundleModule.IsNeedDownloadAdditional());
			// Share and save are offered only once HQ assets are ready.
			shareButton.SetActive(assetBundleModule.IsHQReady);
			var shareButtonHelper = shareButton.GetOrAddComponent<ShareButtonHelper>();
			// The capture gets the objects to switch off, including all three action buttons, and
			// turnOnObj1 to switch on.
			shareButtonHelper.ImageFileForSharing = (onComplete) =>
			{
				shareButtonHelper.CaptureFileForSharing(new GameObject[]
						{
							turnOffObj1, turnOffObj2, turnOffObj3
							, downloadHqButton.gameObject
							, shareButton.gameObject
							, downloadButton.gameObject

						}
					, new GameObject[]
					{
						turnOnObj1
					}, onComplete);
			};

			downloadButton.SetActive(assetBundleModule.IsHQReady);
			var saveImageButtonHelper = downloadButton.GetOrAddComponent<SaveImageButtonHelper>();
			// The saved file is named after the translated alias plus ".jpg".
			saveImageButtonHelper.GetFilenameForSaving = () => LocalizationDataRepository.TranslateText(cardData.currentAliasKey) + ".jpg";
			saveImageButtonHelper.ImageFileForSaving = (onComplete) =>
			{
				saveImageButtonHelper.CaptureFileForSaving(new GameObject[]
						{
							turnOffObj1, turnOffObj2, turnOffObj3
							, downloadHqButton.gameObject
							, shareButton.gameObject
							, downloadButton.gameObject

						}
					, new GameObject[]
					{
						turnOnObj1

					}, onComplete);
			};
		}

		private void SetRelativeCharacter()
		{
			var serverDataModule = GameSystem.FindModule<ServerDataModule>();
			// With no user loaded, no relations are built and the relations tab stays hidden.
			if (serverDataModule.User == null)
			{
				return;
			}

			var relativeDatum = CardDataRepository.GetRelationData(cardData.name);

			var list = new List<CollectionsScrollData>();
			var cardModule = GameSystem.FindModule<CardModule>();
			// Names of seen cards go into a set so each membership check below is a hash lookup.
			var findedCardSet =
				new HashSet<string>(cardModule.GetAllSeenCards().Select(x => x.cardName.RawValue));

			// Each non-empty category adds one group, in the fixed order allies, foes, actions,
			// characters. FindCardNameList keeps the seen names and HaveCardNameList keeps the
			// names whose GetCard result is not null.
			if (relativeDatum.Allies.Any())
			{
				var cardNameList = relativeDatum.Allies;
				var data = new CollectionsScrollData
				{
					DisplayNameKey = "Text/AboutCharacter/RelationAllies",
					CardDataList = cardNameList.Select(x => CardDataRepository.GetCardData(x)).ToList(),
					FindCardNameList = cardNameList.FindAll(x =>
							findedCardSet.Contains(x))
						.ToList(),
					HaveCardNameList = cardNameList.FindAll(x => cardModule.GetCard(x) != null)
						.ToList(),
				};

				list.Add(data);
			}

			if (relativeDatum.Foes.Any())
			{
				var cardNameList = relativeDatum.Foes;
				var data = new CollectionsScrollData
				{
					DisplayNameKey = "Text/AboutCharacter/RelationFoes",
					CardDataList = cardNameList.Select(x => CardDataRepository.GetCardData(x)).ToList(),
					FindCardNameList = cardNameList.FindAll(x =>
							findedCardSet.Contains(x))
						.ToList(),
					HaveCardNameList = cardNameList.FindAll(x => cardModule.GetCard(x) != null)
						.ToList(),
				};

				list.Add(data);
			}

			if (relativeDatum.Actions.Any())
			{
				var cardNameList = relativeDatum.Actions;
				var data = new CollectionsScrollData
				{
					DisplayNameKey = "Text/AboutCharacter/RelationActions",
					CardDataList = cardNameList.Select(x => CardDataRepository.GetCardData(x)).ToList(),
					FindCardNameList = cardNameList.FindAll(x =>
							findedCardSet.Contains(x))
						.ToList(),
					HaveCardNameList = cardNameList.FindAll(x => cardModule.GetCard(x) != null)
						.ToList(),
				};

				list.Add(data);
			}

			if (relativeDatum.Characters.Any())
			{
				var cardNameList = relativeDatum.Characters;
				var data = new CollectionsScrollData
				{
					DisplayNameKey = "Text/AboutCharacter/RelationCharacters",
					CardDataList = cardNameList.Select(x => CardDataRepository.GetCardData(x)).ToList(),
					FindCardNameList = cardNameList.FindAll(x =>
							findedCardSet.Contains(x))
						.ToList(),
					HaveCardNameList = cardNameList.FindAll(x => cardModule.GetCard(x) != null)
						.ToList(),
				};

				list.Add(data);
			}

			// The tab appears only when at least one category had entries.
			if (list.Any())
			{
				SetRelativeCharacter(list);
				characterTabButton1.SetActive(true);
			}
		}

		/// <summary>
		/// Looks for a dialogue CharacterBox whose Name equals the card name. If none is found it
		/// returns false and opening has no fly-in; otherwise it starts the fly-in tweens and
		/// returns true.
		/// </summary>
		private bool Popup(string cardName)
		{
			CharacterBox characterBox = null;
			var dialogRoot = GameObjectEx.Find("Cutscene Layer/Dialogue");
			if (dialogRoot != null)
			{
				var boxes = dialogRoot.GetComponentsInChildren<CharacterBox>();
				foreach (var box in boxes)
				{
					if (box.Name == cardName)
					{
						characterBox = box;
						break;
					}
				}
			}

			if (characterBox == null)
			{
				return false;
			}
			else
			{
				var charBoxTm = characterBox.FigureTransform;
				var charBoxFigure = charBoxTm.GetComponent<Image>();
				// Fades out the dialogue figure and pauses its tweens; both are undone once the
				// fly-in ends.
				charBoxFigure.DOFade(0, fadeDuration / 2f).SetEase(Ease.InOutBack).SetDelay(fadeDuration / 4f);
				charBoxTm.DOTogglePause();

				// The flying copy clones the card's Character object but takes its sprite and
				// material from the dialogue figure.
				var tweenObj = GameObject.Instantiate(characterTransform.gameObject);

				var rawImage = tweenObj.GetOrAddComponent<Image>();

				var remapImage = tweenObj.GetComponent<RemapImage>();
				var resolution = CardDataImageResolution.Low;
				if (cardView is CardViewLayout cardViewLayout)
				{
					resolution = cardViewLayout.CharacterImageResolution;
				}

				// Rescales the remap by the ratio of the two image resolutions. For example, if
				// the card's ResolutionScale were 2 and the box's were 1, Scale would double.
				remapImage.Scale *= resolution.ResolutionScale() / characterBox.CharacterImageResolution.ResolutionScale();

				rawImage.raycastTarget = false;
				rawImage.sprite = charBoxFigure.sprite;
				rawImage.material = charBoxFigure.material;
				// Starts as a sibling of Character with the same transform values, so its
				// RectTransform setup matches the card.
				tweenObj.transform.SetParent(characterTransform.parent, true);
				rawImage.transform.GetCopyOf(characterTransform.GetComponent<Transform>());
				rawImage.rectTransform.GetCopyOf(characterTransform.GetComponent<RectTransform>());
				
				// Sets a uniform start scale from both lossy scales and the canvas pixels per
				// unit; Min keeps the aspect ratio when x and y differ.
				float xScale = charBoxFigure.transform.lossyScale.x * characterTransform.lossyScale.x * rawImage.canvas.referencePixelsPerUnit;
				float yScale = charBoxFigure.transform.lossyScale.y * characterTransform.lossyScale.y * rawImage.canvas.referencePixelsPerUnit;
				rawImage.transform.localScale = Vector3.one * Mathf.Min(xScale, yScale);

				// Reparents to the canvas root keeping world position, then places the copy
				// exactly over the dialogue figure.
				rawImage.transform.SetParent(rawImage.canvas.transform, true);
				rawImage.transform.position = charBoxFigure.transform.position;
				rawImage.transform.rotation = charBoxFigure.transform.rotation;

				// Shifts the copy in screen space by the remap offset.
				var offset = remapImage.Offset;
				var screenPos = rawImage.canvas.worldCamera.WorldToScreenPoint(rawImage.transform.position);
				rawImage.transform.position = rawImage.canvas.worldCamera.ScreenToWorldPoint(screenPos - (Vector3)offset);

				// The copy starts fully transparent and fades in while flying.
				rawImage.color = new Color(rawImage.color.r, rawImage.color.g, rawImage.color.b, 0.0f);

				rawImage
					.DOFade(1, fadeDuration)
					.SetEase(Ease.InOutBack)
					;

				// Move, scale and rotation all reach the card character's pose after
				// popupDuration, ending at unit scale.
				tweenObj.transform
					.DOMove(characterTransform.position, popupDuration)
					.SetEase(popupEase)
					;

				tweenObj.transform
					.DOScale(Vector3.one, popupDuration)
					.SetEase(popupEase)
					;

				tweenObj.transform
					.DORotateQuaternion(characterTransform.rotation, popupDuration)
					.SetEase(popupEase)
					;

				// After landing, the copy fades out and destroys itself, while the dialogue figure
				// fades back in and its tweens resume with the second toggle.
				DOVirtualEx.DelayedCallFix(popupDuration, () =>
				{
					rawImage
						.DOFade(0, appearDuration)
						.SetEase(Ease.Linear)
						.SetDelay(fadeDuration / 2f)
						.OnComplete(() =>
						{
							tweenObj.DestroySelf();
						});

					charBoxFigure
						.DOFade(1, appearDuration + fadeDuration);
					charBoxTm.DOTogglePause();

				});

				return true;
			}
		}

		public override Tween GetOpenSequence()
		{
			// Hidden before the sequence starts, so only the flying copy is visible during the
			// fly-in.
			canvasGroup.alpha = 0.0f;

			var seq = DOTween.Sequence();

			var isPopup = Popup(cardData.name);
			if (isPopup)
			{
				// Holds the canvas fade until the fly-in has finished.
				seq.AppendIntervalFix(popupDuration);
			}

			seq.Append(
				DOTween.To(
						() => canvasGroup.alpha,
						(a) => canvasGroup.alpha = a,
						1.0f,
						appearDuration));

			seq.OnComplete(() =>
			{
				// Tapping to close is enabled only after the popup has fully appeared.
				closeArea.onClick.AddListener(Close);

				if (hideSpeechBubble == false && !cardData.finishWordKey.IsNullOrEmpty())
				{
					var face = CardDataRepository.FindCardIllustViewData(cardData.name).CharacterOffset.ToVector2();
					var illust = CardDataRepository.FindCardViewFaceData(cardData.name).FacePosition.ToVector2();
					// The face offset plus the face position, scaled by the cover factor, gives a
					// local point in the popup that is converted to world space as the bubble's
					// target.
					var centers = (face + illust) * scale;
					var screenCenter = transform.TransformPoint(centers);

					string speechWord = LocalizationDataRepository.TranslateText(cardData.finishWordKey);
					speechBubble.SetActive(true);
					// For example, a face at x = 50 gives -170 and a face at x = -50 gives +170,
					// placing the bubble opposite the face.
					speechBubble.transform.localPosition = new Vector3(Mathf.Sign(centers.x) * speechBubbleLocalPosition.x, speechBubbleLocalPosition.y);
					speechBubble.Initialize(SpeechBubbleType.Auto, cardData.name, speechWord, screenCenter, 0.02f);
					speechBubble.TextRaycastTarget = true;
					var speechBubbleUGUIAssistant = speechBubble.GetOrAddComponent<UGUIAssistant>();
					speechBubbleUGUIAssistant.SetEventName("SpeechBubbleClicked");
					speechBubble.PlayAppearanceWithoutLockCutsceneController(true);
				}
			});

			return seq;
		}

		public override Tween GetCloseSequence()
		{
			// Returns no tween if the object has already been destroyed.
			if (gameObject == null)
			{
				return null;
			}
			
			SoundModule.PlayUISound(UISound.Cancel, gameObject);
			// Removing the close listener stops repeated taps from starting another close.
			closeArea.onClick.RemoveAllListeners();

			var tmpScale = characterTransform.localScale * disappearScaleTweenValue;
			var sequence = DOTween.Sequence();
			sequence.Join(characterTransform
				.DOScale(tmpScale, disappearDuration)
				.SetEase(Ease.OutBack)
			);
			sequence.Join(canvasGroup
				.DOFade(0, disappearDuration)
			);

			// While the bubble is still interactive, the close sequence is paused and the bubble's
			// disappearance tween is returned instead; the close sequence plays from its callback.
			if (speechBubble.gameObject.activeInHierarchy && speechBubble.TextRaycastTarget)
			{
				sequence.Pause();
				speechBubble.TextRaycastTarget = false;
				speechBubble.SkipTextAnimation();
				return speechBubble.PlayDisappearance(false, () => { sequence.Play(); });
			}

			return sequence;
		}

		[Handler("SpeechBubbleClicked")]
		private void OnHandle(MVUIInputModule.MVUIClick msg)
		{
			// A click dismisses only the bubble. Clearing TextRaycastTarget first stops a second
			// click or a close from starting another disappearance.
			if (speechBubble.gameObject.activeInHierarchy && speechBubble.TextRaycastTarget)
			{
				speechBubble.TextRaycastTarget = false;
				speechBubble.SkipTextAnimation();
				speechBubble.PlayDisappearance(false, () => { speechBubble.SetActive(false); });
			}
		}

		private void SetRelativeCharacter(List<CollectionsScrollData> dataList)
		{
			// The index is incremented before use, so only the last group gets false. With three
			// groups the flags are true, true, false.
			var index = 0;
			var count = dataList.Count;
			dataList.ForEach(x =>
			{
				index++;

				var myScroll = Instantiate(relativeGroupSample, relativeScrollRect.content);

				myScroll.SetActive(true);
				myScroll.SetData(x, index != count);
			});
		}

		/// <summary>
		/// Tweens only sizeDelta.y. With auto-activation, a positive target activates the object
		/// when the tween starts, and a target of zero or less deactivates it when the tween
		/// completes.
		/// </summary>
		private Tween GetHeightTween(GameObject target, float value, float duration, Ease ease,
			bool useAutoActivate = false)
		{
			var rectTransform = target.GetComponent<RectTransform>();
			var tween = DOTween.To(() => rectTransform.sizeDelta.y,
				(t) => { rectTransform.sizeDelta = rectTransform.sizeDelta.OverrideY(t); }, value, duration);
			tween.SetEase(ease);
			if (useAutoActivate)
			{
				if (value > 0)
				{
					tween.OnStart(() => { target.SetActive(true); });
				}
				else
				{
					tween.OnComplete(() => { target.SetActive(false); });
				}
			}

			return tween;
		}

		private IEnumerator CalcInfoHeight()
		{
			yield return WaitFor.FixedUpdate();

			// Stores 0 when the section's key is missing, so the info tab never grows a hidden
			// group.
			baseOfOperationGroupHeight = LocalizationDataRepository.Contains(cardData.siteKey)
				? baseOfOperationGroup.GetComponent<RectTransform>().sizeDelta.y
				: 0f;
			powersGroupHeight = LocalizationDataRepository.Contains(cardData.powersKey)
				? powersGroup.GetComponent<RectTransform>().sizeDelta.y
				: 0f;
		}

		private void CalcScrollHeight()
		{
			float viewHeight = transform.root.GetComponentInChildren<Canvas>().GetComponent<RectTransform>().rect.height;
			float contentHeight = relativeScrollRect.content.GetComponent<RectTransform>().rect.height;
			float cardNameTextHeight = summaryText.GetComponent<RectTransform>().rect.height;
			int diffHeight = 180;
			// Fits the scroll between its content height and the space left by the canvas. For
			// example, a 1920 view with a 200-high summary leaves 1920 - 380 = 1540, so 900 of
			// content gives 900.
			this.relativeScrollHeight =
				Mathf.Min(viewHeight - (diffHeight + cardNameTextHeight), contentHeight);
		}

		private void SetMovieLogo(CardData data)
		{
			// Falls back to hiding every logo when no state matches the card's logo value.
			var status = logoSelector.Set($"ShowLogo_{data.MovieLogo}");
			if (status == false)
				logoSelector.Set("HideAllLogos");
		}

		private void SetSynergyIcon(CardData data)
		{
			// Starts empty, and event cards or cards with no team keep the empty state.
			synergyIconSelector.Set("_Empty");

			if (data.cardType == CardType.EventCard)
				return;

			var synergyData = SynergyDataRepository.GetSynergyTeam(data.name);
			if (synergyData == null)
				return;
			
			// Maps a team name to its icon state; names that match no case leave the icon empty.
			switch (synergyData.Name)
			{
				case "Avengers":
					synergyIconSelector.Set("Avengers");
					return;
					
				case "GuardiansOfGalaxy":
					synergyIconSelector.Set("GuardiansOfTheGalaxy");
					return;
					
				case "Defenders":
					synergyIconSelector.Set("Defenders");
					return;
					
				case "SHIELD":
					synergyIconSelector.Set("Shield");
					return;
					
				case "WAKANDA":
					synergyIconSelector.Set("Wakanda");
					return;
					
				case "Asgardians":
					synergyIconSelector.Set("Asgardians");
					return;
					
				case "MASTERS OF THE MYSTIC ARTS":
					synergyIconSelector.Set("MasterOfTheMysticArts");
					return;
					
				case "HYDRA":
					synergyIconSelector.Set("Hydra");
					return;

				case "SPIDER-VERSE":
					synergyIconSelector.Set("SpiderVerse");
					return;

				case "SPIDER-VERSE VILLAINS":
					synergyIconSelector.Set("SpiderUniversVillains");
					return;

				case "MovieCaptainMarvel":
					synergyIconSelector.Set("MovieCaptainMarvel");
					return;
			}
			synergyIconSelector.Set("_Empty");
		}
	}
}
