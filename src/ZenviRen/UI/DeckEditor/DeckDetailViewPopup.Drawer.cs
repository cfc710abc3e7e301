/*
 * Shows one deck in a popup: the leader card, its name and description, and one card view per deck
 * slot. Initialize fills the views at once; a later UpdateCurrentDeck message refills them with an
 * animated sequence, and the deck select button stays locked while that sequence runs. When opened
 * from the deck editor, the share button turns on only if the deck passes the default validity
 * check. Its share helper calls MakeShareDeckImage, which hides the popup's buttons and title,
 * renders the popup to a texture, crops the centre to the default screen size and saves it as a
 * JPG whose path goes to the callback.
 */
using Melvezo;
using static Melvezo.ToyModule;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ZenviRen.UI.Modal;
using ZenviRen.UI;
using System.Collections.Generic;
using System;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DeckEditor;
using ZenviRen.Localization;
using static ZenviRen.UI.Modal.ModalModule;
using DG.Tweening;
using ZenviRen.Sound;
using IxmeZa;
using System.IO;
using EvtaRel;
using SELRINOR.Network;

namespace ZenviRen.UI.DeckEditor
{
    public partial class DeckDetailViewPopup : BasePopup
    {
        [SceneObject("./Button_Back")]
        Button backButton;

        [SceneObject("./TitleText")]
        Transform titleText;

        [SceneObject("./Button_DeckSelect/Text")]
        Text deckSelectButtonText;

        [SceneObject("./Button_DeckSelect")]
        Button deckSelectButton;

        [SceneObject("./Button_Share")]
        Button shareButton;

        [SceneObject("./LeaderGroup")]
        LeaderCardSlot leaderSlot;

        [SceneObject("./LeaderNameText")]
        Text leaderNameText;

        [SceneObject("./DescriptionText")]
        Text descriptionText;

        [SceneObject("./DeckCardList")]
        Transform cardListRoot;

        /// <summary>
        /// Also read by SetDeck, which decides whether the share button shows.
        /// </summary>
        bool isDeckEidtor;
		List<CardViewImage> cardViewList;

        protected override void Awake()
        {
            base.Awake();
            backButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Cancel, backButton.gameObject);
                Close();
            });
            deckSelectButton.onClick.AddListener(OnSelectClicked);
            // Views are collected in hierarchy order, and SetDeck pairs view i with
            // deckInfo.Cards[i], so a deck must hold at least as many card entries as there are
            // views.
            cardViewList = new List<CardViewImage>(cardListRoot.GetComponentsInChildren<CardViewImage>());
            // Sends a placement message with a fixed id each time the popup wakes.
            CreateTapjoyPlacement msg = new CreateTapjoyPlacement();
            msg.placementID = "Deck_detail";
            msg.Dispatch();
        }

        public void Initialize(DeckInfo deckInfo, bool isSelect, bool isDeckEidtor)
        {
            this.isDeckEidtor = isDeckEidtor;
            if(isDeckEidtor)
            {
                // The helper is created once and reused, and it calls MakeShareDeckImage to get
                // the file to share.
                shareButtonHelper = shareButton.GetOrAddComponent<ShareButtonHelper>();
                shareButtonHelper.ImageFileForSharing = MakeShareDeckImage;
                shareButton.SetActive(true);
            }
            else
                shareButton.SetActive(false);

            deckSelectButton.SetActive(isSelect);
            // Runs after the share button is set up because SetDeck sets the button's visibility
            // again, so in editor mode it stays visible only for a valid deck.
            SetDeckCardList(deckInfo, true);
            Open();
        }

        [Handler]
        void Handler(ZenviRen.DeckModule.UpdateCurrentDeck msg)
        {
            // Passing false makes the refresh animated rather than immediate.
            SetDeckCardList(msg.DeckInfo, false);
        }

        void SetDeckCardList(DeckInfo deckInfo, bool init = false)
        {
            // The leader is set before the cards, and init picks the leader slot's immediate or
            // animated path the same way it picks the cards' path.
            SetLeader(deckInfo.LeaderCard, init);
            SetDeck(deckInfo, init);
        }

        void SetLeader(string leaderName, bool init)
        {
            var data = LeaderDataRepository.Find(leaderName);
            var leaderCard = CardDataRepository.GetCardData(data.Name);
            // The alias key is read before the slot is given the card, and it becomes the name
            // text when no user name is shown.
            var originalAliasKey = leaderCard.currentAliasKey;

            if (init)
                leaderSlot.InitLeader(leaderCard);
            else
                leaderSlot.SetLeader(leaderCard);

            // For the player character the server user name is shown as plain text; if that name
            // is null or empty, the leader's translated alias is used, the same as for any other
            // leader.
            if (LeaderDataRepository.IsPlayerCharacterName(data.Name))
            {
                ServerDataModule serverModule = GameSystem.FindModule<ServerDataModule>();

                if (!serverModule.UserName.IsNullOrEmpty() )
                {
                    leaderNameText.CheckDefaultFont().text = serverModule.UserName;
                }
                else
                {
                    leaderNameText.SetTextTranslator(originalAliasKey);
                }
            }
            else
            {
                leaderNameText.SetTextTranslator(originalAliasKey);
            }

            // The leader's trigger values become the format arguments of the translated
            // description.
            var paramter = LeaderDataRepository.GetLeaderTriggerValue(data.Name).ToArray();
            descriptionText.SetTextTranslator(data.DescKey, paramter);
        }

        void SetDeck(DeckInfo deckInfo, bool init)
        {
            deckSelectButtonText.text = deckInfo.GetDisplayName();

            if (init)
            {
                // Initial fill: an entry with an empty name plays the empty flip at once, and any
                // other entry is drawn with its card data and level.
                for (int i = 0; i < cardViewList.Count; i++)
                {
                    var info = deckInfo.Cards[i];

                    if (info.CardName.IsNullOrEmpty())
                        cardViewList[i].GetCardAnimation().GetFlipEmptySequence(true).Play();
                    else
                        cardViewList[i].Set(CardDataRepository.GetCardData(info.CardName), info.Level);
                }
            }
            else
            {
                // Animated refresh: an entry with an empty name gets null card data, and the
                // ordered sequence treats that as an empty slot.
                var cardViewDataList = new List<CardAnimationEx.CardViewData>();

                for (int i = 0; i < cardViewList.Count; i++)
                {
                    var info = deckInfo.Cards[i];
                    cardViewDataList.Add(new CardAnimationEx.CardViewData
                    {
                        CardView = cardViewList[i],
                        CardData = info.CardName.IsNullOrEmpty() ? null : CardDataRepository.GetCardData(info.CardName),
                        Level = info.Level,
                    });
                }

                // Any earlier refresh still running under this transform's key is killed first, so
                // two sequences never drive the same views at once.
                ActiveTweenPool.Instance.Kill(transform.GetHashCode());
                {
                    var sequence = DOTween.Sequence();
                    sequence.OnStart(() =>
                    {
                        deckSelectButton.interactable = false;
                    });
                    sequence.Append(cardViewDataList.GetOrderedSequence());
                    sequence.OnComplete(() =>
                    {
                        deckSelectButton.interactable = true;
                    });
                    sequence.Play();
                    // Registering under the same key lets the next refresh stop this one.
                    ActiveTweenPool.Instance.Add(transform.GetHashCode(), sequence);
                }
            }

            // Hidden outside the editor, and in the editor hidden for a deck that fails the
            // default check.
            shareButton.gameObject.SetActive(isDeckEidtor && DeckValidHelper.IsValid(deckInfo.Cards, DeckType.Default));
        }

        void MakeShareDeckImage(Action<string> onComplete)
        {
            var rectTransform = this.GetComponent<RectTransform>();
            // Without a RectTransform no file is written and onComplete is never called.
            if (rectTransform == null)
                return;

            var width = (int)rectTransform.rect.width;
            var height = (int)rectTransform.rect.height;

            // Each visibility state is saved first so the restore puts back exactly what was
            // showing, not a fixed layout.
            bool titleActive = titleText.gameObject.activeSelf;
            bool backActive = backButton.gameObject.activeSelf;
            bool deckSelectActive = deckSelectButton.gameObject.activeSelf;
            bool shareActive = shareButtonHelper != null && shareButtonHelper.gameObject.activeSelf;
            bool captureActive = captureGroup != null && captureGroup.activeSelf;

            titleText.gameObject.SetActive(false);
            backButton.gameObject.SetActive(false);
            deckSelectButton.gameObject.SetActive(false);
            if (shareButtonHelper != null)
                shareButtonHelper.gameObject.SetActive(false);

            if(captureGroup != null)
            {
                captureGroup.SetActive(true);
                // Forces the aspect fitter to lay out the capture group now, before the render in
                // the same frame.
                captureGroup.GetComponent<AspectRatioFitter>().BroadcastMessage("Update");
            }

            var rt = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.ARGB32);
            rt.RenderGraphicNow(rectTransform);

            titleText.gameObject.SetActive(titleActive);
            deckSelectButton.gameObject.SetActive(deckSelectActive);
            backButton.gameObject.SetActive(backActive);
            if (shareButtonHelper != null)
                shareButtonHelper.gameObject.SetActive(shareActive);
            if (captureGroup != null)
                captureGroup.SetActive(captureActive);

            var targetWidth = (int)ScreenEx.DEFAULT_SCREEN_SIZE.x;
            var targetheight = (int)ScreenEx.DEFAULT_SCREEN_SIZE.y;
            var result = new Texture2D(targetWidth, targetheight, TextureFormat.RGB24, false);
            result.hideFlags = HideFlags.HideAndDontSave;
            RenderTexture.active = rt;
            // Reads a centred window of the default screen size: for a 1400 by 900 popup and a
            // 1280 by 720 target, reading starts at (60, 90).
            var area = new Rect((width - targetWidth) / 2f, (height - targetheight) / 2f, targetWidth, targetheight);
            result.ReadPixels(area, 0, 0, false);
            result.Apply(false);
            // The active render texture is cleared before the temporary one is released, so Unity
            // is not left pointing at a released texture.
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(rt);
            var bytes = result.EncodeToJPG();

            var path = Application.temporaryCachePath + "/Share/share_deck.jpg";
            path.AssurePath();
            // An earlier share image is deleted, so each share leaves only the newest file at this
            // path.
            if (File.Exists(path))
                File.Delete(path);
            File.WriteAllBytes(path, bytes);

            // The texture is flagged not to be saved or unloaded with the scene, so it has to be
            // destroyed here once encoded.
            result.DestroySelf();

            onComplete?.Invoke(path);
        }

        void OnSelectClicked()
        {
            OpenDeckSelectDropdownPopup msg = new OpenDeckSelectDropdownPopup();
            // The dropdown gets the button's screen position from the main camera and its local
            // rect, so it can open beside the button.
            msg.startPosition = Camera.main.WorldToScreenPoint(deckSelectButton.transform.position);
            msg.Rect = (deckSelectButton.transform as RectTransform).rect;
            msg.Dispatch();
            SoundModule.PlayUISound(UISound.Click, deckSelectButton.gameObject);
        }

        void LockButton()
        {
            // Same lock the animated refresh applies while it plays.
            deckSelectButton.interactable = false;
        }

        void UnlockButton()
        {
            deckSelectButton.interactable = true;
        }
    }
}
