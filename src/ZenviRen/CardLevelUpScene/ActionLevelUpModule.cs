/*
 * Drives the card level-up cut-scene. Initialize spawns a CARD_Detail card with an UpgradeTop
 * overlay on the top canvas. Each run resets the scene, loads the character art, runs SetCardChore
 * to compute the from/to stats and snapshot the card background, and plays mainTimeline. The
 * timeline then fires named OnGraphStartMessage events: ShowUpgradeCard swaps the character view
 * for the detail card, SwitchCardLevel redraws it at the new level, DoNumberSpinAnimation spins
 * the stats, ControlMaterial_Upgrade tweens a material float, and OnCardLevelUpComplete pauses and
 * fades to black before raising OnLevelUpComplete. The stat fields, currentCard and nextLevel are
 * shared state that each run sets and these handlers read.
 */
using System;
using System.Collections;
using EvtaRel.Data;
using EvtaRel.Duel;
using ZenviRen.AssetBundle;
using ZenviRen.CardLevelUpScene;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.UI;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using Tween = DG.Tweening.Tween;
using UnityEngine;
using UnityEngine.UI;
using UiParticles;
using Button = UnityEngine.UI.Button;

namespace ZenviRen.CardLevelUpScene
{
    public partial class ActionLevelUpModule : Module
    {
        /// <summary>
        /// True while a run was started by a LevelUpCardGet message; OnComplete then returns at
        /// once, so the timeline is not paused and OnLevelUpComplete is not raised.
        /// </summary>
        private bool isDebugging = false;

        [SceneObject("ActionLevelUpRoot/CardLevelUp")]
        Canvas root;

        [SceneObject("ActionLevelUpRoot/Overlay/Overlay")]
        Image overlayImage;

        [SceneObject("ActionLevelUpRoot/CardLevelUp/CharacterAnimRoot/CardCharacter")]
        RectTransform characterRoot;

        [SceneObject("ActionLevelUpRoot/CardLevelUp/CharacterAnimRoot/CardCharacter/Character")]
        Image characterSprite;

        [SceneObject("ActionLevelUpRoot/CardLevelUp/CharacterAnimRoot/CardCharacter/CardCharacter_Mask")]
        Image characterMask;

        [SceneObject("ActionLevelUpRoot/Canvas")]
        Canvas topCanvas;

        /// <summary>
        /// A temporary 500x800 render texture holding a snapshot of the card's BackGroup, used as
        /// the main texture of the background particle material; SetCardChore releases the previous
        /// one before taking another.
        /// </summary>
        RenderTexture backgroundRT;
        Transform backgroundRoot;
        Sequence characterSeq;

        /// <summary>
        /// Raised after the closing fade to black, only for runs begun by StartLevelUpPresentation
        /// and only when it is set.
        /// </summary>
        public Action OnLevelUpComplete;

        public override void OnRegistered()
        {
            // Initialize spawns the card objects that ResetTimeline and the handlers look up, and
            // pausing keeps the timeline idle until a run plays it.
            Initialize();
            mainTimeline.Pause();
        }

        public void StartLevelUpPresentation(string name, int beforeLevel, int afterLevel)
        {
            isDebugging = false;
            // Activates the topmost transform above the canvas, so the whole scene hierarchy is
            // shown.
            root.transform.root.SetActive(true);

            ResetTimeline();
            SetCharacter(name, beforeLevel);
            // SetCardChore computes the from/to stats and renders the background snapshot; its
            // steps after the yield run only when Chore resumes it.
            Chore.Execute(SetCardChore, name, beforeLevel, afterLevel);
            upgradeTop.SetActive(false);
            mainTimeline.Play();

            overlayImage.SetActive(true);
            // The overlay starts fully black and fades to clear over 2 seconds, then is hidden so
            // it no longer covers the scene.
            overlayImage.color = new Color(0f,0f,0f,1f);
            overlayImage.DOFade(0f, 2f).OnComplete(() =>
            {
                overlayImage.SetActive(false);
            });

            // currentCard and nextLevel are read later by the DoNumberSpinAnimation and
            // SwitchCardLevel handlers.
            currentCard = CardDataRepository.GetCardData(name);
            nextLevel = afterLevel;

        }

        void Initialize()
        {
            string cardUpTopShow = "Prefabs/UI/UpgradeTop";
            // The detail card goes to sibling index 1 under the top canvas at 1.47x scale;
            // UpgradeTop is parented to the card, moved 200 units up and placed last so it draws
            // over the card.
            detailCard = EffectPrefabPool.Spawn(DETAIL_CARD_PATH, topCanvas.transform);
            detailCard.transform.SetSiblingIndex(1);
            detailCard.transform.name = "CARD_Detail";
            detailCard.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            detailCard.transform.localScale = new Vector3(1.47f, 1.47f, 1.0f);
            upgradeTop = EffectPrefabPool.Spawn(cardUpTopShow, detailCard.transform);
            upgradeTop.transform.SetAsLastSibling();

            upgradeTop.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 200f);
            // These two text objects receive the starting values in SetCardChore and are what
            // AnimateNumber spins.
            originalPowerText = detailCard.FindChild<Transform>("Groups/InfoGroup/PowerText").gameObject;
            originalLifeText = detailCard.FindChild<Transform>("Groups/InfoGroup/LifeText").gameObject;
            // The top canvas stays hidden until SetCardChore or SwitchCards shows it.
            topCanvas.SetActive(false);
        }




        [Handler]
        void OnCardLevelUpStart(LevelUpCardGet msg)
        {
            // This path skips the scene activation and the fade-in that StartLevelUpPresentation
            // does, and hides the overlay outright.
            isDebugging = true;
            ResetTimeline();
            SetCharacter(msg.CardName, msg.FromLevel);
            Chore.Execute(SetCardChore, msg.CardName, msg.FromLevel, msg.ToLevel);
            upgradeTop.SetActive(false);
            overlayImage.SetActive(false);
            mainTimeline.Play();

            currentCard = CardDataRepository.GetCardData(msg.CardName);
            nextLevel = msg.ToLevel;
        }


        [Handler("PlayCharacterAnimation")]
        void PlayCharacterAnimation(OnGraphStartMessage msg)
        {
        }

        [Handler("ShowUpgradeCard")]
        void HaveToBind(OnGraphStartMessage msg)
        {
            SwitchCards();
        }

        [Handler("DoNumberSpinAnimation")]
        void DoNumberSpinAnimation(OnGraphStartMessage msg)
        {
            // Event cards get no number spin.
            if (currentCard.cardType == EvtaRel.Data.CardType.EventCard)
                return;
            AnimateNumber();
        }

        [Handler("DoEnlargeAnimation")]
        void DoEnlargeAnimation(OnGraphStartMessage msg)
        {
        }

        [Handler("OnCardLevelUpComplete")]
        void OnComplete(OnGraphStartMessage msg)
        {
            // Runs started by LevelUpCardGet end here, and the timeline keeps playing.
            if (isDebugging)
                return;

            mainTimeline.Pause();
            if(OnLevelUpComplete != null)
            {
                // The overlay starts clear and fades to opaque black over 0.5 seconds; the
                // callback fires only after the fade, so the screen is covered when the listener
                // runs.
                overlayImage.color = new Color(0f, 0f, 0f, 0f);
                overlayImage.SetActive(true);
                overlayImage.DOFade(1f, 0.5f).OnComplete(()=> 
                {
                    OnLevelUpComplete.Invoke();
                });
            }
        }

        [Handler("SwitchCardLevel")]
        void SwithCardLevel(OnGraphStartMessage msg)
        {
            // Redraws the detail card with the stored card data at nextLevel.
            var detailView = detailCard.GetComponent<CardViewLayout>();
            detailView.Set(currentCard, nextLevel);
        }

        void SetCharacter(string name, int level)
        {
            characterSprite.sprite = AssetBundleManager.LoadCardAsset<Sprite>(name, "character");
            // The mask uses the same "character" sprite as the main image so its shape matches.
            characterMask.sprite = AssetBundleManager.LoadCardAsset<Sprite>(name, "character");
        }

        IEnumerator SetCardChore(string name, int fromLevel, int toLevel)
        {
            var cardView = detailCard.GetComponent<CardViewLayout>();
            var cardData = CardDataRepository.GetCardData(name);
            // Stats for both levels come from the card's base hp or atk, the shared enhance table,
            // the level and the rarity, with 0 as the last argument; AnimateNumber spins from the
            // from values to the to values.
            fromHealth = DuelCalculator.GetCharacterHpByLevel(cardData.hp, CardLevelEnhanceDataRepository.EnhanceTable, fromLevel, cardData.rarity, 0);
            fromAttack = DuelCalculator.GetCharacterAttackByLevel(cardData.atk, CardLevelEnhanceDataRepository.EnhanceTable, fromLevel, cardData.rarity, 0);
            toHealth = DuelCalculator.GetCharacterHpByLevel(cardData.hp, CardLevelEnhanceDataRepository.EnhanceTable, toLevel, cardData.rarity, 0);
            toAttack = DuelCalculator.GetCharacterAttackByLevel(cardData.atk, CardLevelEnhanceDataRepository.EnhanceTable, toLevel, cardData.rarity, 0);

            // The top canvas is shown only while the card is laid out and captured, and is hidden
            // again at the end of the chore.
            topCanvas.SetActive(true);
            cardView.Set(cardData, fromLevel);
            // Waiting one update lets cardView.Set take effect before its texts are overwritten
            // with the computed stats and the background is rendered.
            yield return WaitFor.Update();

            originalLifeText.GetComponent<Text>().CheckDefaultFont().text = fromHealth.ToString();
            originalPowerText.GetComponent<Text>().CheckDefaultFont().text = fromAttack.ToString();

            var startLight = detailCard.FindChildByName("BorderLight");
            var bottomCover = detailCard.FindChildByName("BottomCover");

            // BorderLight and BottomCover are hidden only around the capture, so the BackGroup
            // snapshot is taken without them, and are shown again afterwards.
            startLight.SetActive(false);
            bottomCover.SetActive(false);

            backgroundRoot = detailCard.FindChildByName<Transform>("BackGroup");
            // Releasing the previous temporary texture keeps repeated runs from piling up render
            // textures.
            if (backgroundRT != null)
                RenderTexture.ReleaseTemporary(backgroundRT);
            backgroundRT = RenderTexture.GetTemporary(500, 800, 0, RenderTextureFormat.ARGB32);
            GraphicRenderTextureHelper.RenderGraphicNow(backgroundRT, (RectTransform)backgroundRoot);

            var particle = background.GetComponent<UiParticles.UiParticles>();
            particle.material.mainTexture = backgroundRT;

            startLight.SetActive(true);
            bottomCover.SetActive(true);
            topCanvas.SetActive(false);
        }


        void SwitchCards()
        {
            // The character art and the background particle's parent are hidden, a running
            // character sequence is killed without completing, and the detail card is shown;
            // ResetTimeline makes the first two visible again.
            characterSprite.transform.parent.gameObject.SetActive(false);
            
            background.transform.parent.SetActive(false);
            if (characterSeq != null && characterSeq.IsPlaying())
                characterSeq.Kill(false);

            topCanvas.SetActive(true);
        }

        void ResetTimeline()
        {
            // Restores what a run changed so the next one starts from the same state: character
            // and background visible, character back at the origin, and every stat label in
            // UpgradeTop fully opaque.
            mainTimeline.Reset();
            characterSprite.transform.parent.gameObject.SetActive(true);

            background.transform.parent.SetActive(true);
            characterRoot.anchoredPosition3D = Vector3.zero;
            var originalPowerObj = upgradeTop.FindChild("PowerText");
            var originalLifeObj = upgradeTop.FindChild("LifeText");

            var powerTexts = originalPowerObj.GetComponentsInChildren<Text>();
            var lifeTexts = originalLifeObj.GetComponentsInChildren<Text>();

            // lifeTexts is indexed with the power count, so both labels must have the same number
            // of Text children.
            for (int i = 0; i < powerTexts.Length; i++)
            {
                var color = powerTexts[i].color;
                var lifeColor = lifeTexts[i].color;
                color.a = 1f;
                lifeColor.a = 1f;
                powerTexts[i].color = color;
                lifeTexts[i].color = lifeColor;
            }

            
        }

        void AnimateNumber()
        {
            // GetOrAddComponent reuses the animation component across runs; each one spins from
            // the from-level value to the to-level value.
            var lifeAnim = originalLifeText.GetOrAddComponent<VerticalTextAnimation>();
            var powerAnim = originalPowerText.GetOrAddComponent<VerticalTextAnimation>();

            lifeAnim.OnAnimationStart(fromHealth, toHealth);
            powerAnim.OnAnimationStart(fromAttack, toAttack);
        }

        void EnlargeTop()
        {
            upgradeTop.SetActive(true);
            var originalPowerText = upgradeTop.FindChild("PowerText");
            var originalLifeText = upgradeTop.FindChild("LifeText");
            originalPowerText.FindChild("Number").GetComponent<Text>().CheckDefaultFont().text = "+" + (toAttack - fromAttack).ToString();
            originalLifeText.FindChild("Number").GetComponent<Text>().CheckDefaultFont().text = "+" + (toHealth - fromHealth).ToString();

            var enlargedPower = UnityEngine.Object.Instantiate(originalPowerText, upgradeTop.transform);
            var enlargedLife = UnityEngine.Object.Instantiate(originalLifeText, upgradeTop.transform);

            var enlargedLifeTexts = enlargedLife.GetComponentsInChildren<Text>();
            var enlargedPowerTexts = enlargedPower.GetComponentsInChildren<Text>();

            for(int i = 0; i < enlargedLifeTexts.Length; i++)
            {
                enlargedLifeTexts[i].DOFade(0.1f, 0.5f);
                enlargedPowerTexts[i].DOFade(0.1f, 0.5f);
            }

            var originalPowerTexts = originalPowerText.GetComponentsInChildren<Text>();
            var originalLifeTexts = originalLifeText.GetComponentsInChildren<Text>();

            enlargedLife.transform.DOScale(new Vector3(1.4f, 1.4f, 1f), 0.5f);
             enlargedPower.transform.DOScale(new Vector3(1.4f, 1.4f, 1f), 0.5f).OnComplete(() =>
             {
                 UnityEngine.Object.Destroy(enlargedPower);
                 UnityEngine.Object.Destroy(enlargedLife);

                 var seq = DOTween.Sequence();
                 seq.AppendIntervalFix(1f);
                 seq.AppendCallbackFix(()=> {
                     for (int i = 0; i < originalPowerTexts.Length; i++)
                     {
                         originalPowerTexts[i].DOFade(0.1f, 0.5f);
                         originalLifeTexts[i].DOFade(0.1f, 0.5f);
                     }
                 });
                 seq.AppendIntervalFix(0.6f);

                 seq.AppendCallbackFix(()=> {
                     upgradeTop.SetActive(false);
                 });
                 seq.Play();
            });
        }

        [Handler("ControlMaterial_Upgrade")]
        private void ControlMaterial(OnGraphStartMessage msg)
        {
            // The message dictionary must hold Property, Name, Start and End; an empty Property
            // logs an error and nothing is animated.
            string propertyName = msg.Dictionary["Property"];
            if(propertyName.IsNullOrEmpty())
            {
                Debug.LogError("Property값을 찾을 수 없습니다.");
                return;
            }
            ChangeMaterialValue(msg.Dictionary, msg.Duration, propertyName);
        }

        private void ChangeMaterialValue(SerializableDictionary dictionary, float duration, string propertyName)
        {
            var name = dictionary["Name"];
            var start = dictionary.Get<float>("Start");
            var end = dictionary.Get<float>("End");
            // Name is looked up among the descendants of the root canvas; a missing graphic logs
            // an error and no tween is made.
            var obj = root.transform.FindChildByName<MaskableGraphic>(name);
            if (obj == null)
            {
                Debug.LogError(name + " 을 찾을 수 없습니다.");
                return;
            }

            // animation 시작
            var tween = MakeToTween(start, end, duration,
                (value) =>
                {
                    // Each tween step writes the current value to the named float on the graphic's
                    // material.
                    obj.material.SetFloat(propertyName, value);
                });

            tween.OnComplete(() =>
            {
                // If the graphic is inactive when the tween ends, the property on its rendering
                // material is set back to Start.
                if (!obj.IsActive())
                {
                    obj.materialForRendering.SetFloat(propertyName, start);
                }
            });

            Holder.Add(tween);
        }

        private Tween MakeToTween(float start, float end, float duration, System.Action<float> action)
        {
            // The tween reads and writes this captured local, so it runs from start to end
            // whatever the material currently holds, and it forwards every step to action.
            var value = start;
            var tween = DOTween.To(() => value,
                (t) =>
                {
                    value = t;
                    action(value);
                },
                end, duration);

            return tween;
        }

        /// <summary>
        /// Message that starts a run in the isDebugging mode, carrying the card name and the two
        /// levels to animate between.
        /// </summary>
        public class LevelUpCardGet : MessageBase
        {
            public string CardName;
            public int FromLevel;
            public int ToLevel;
        }

        private const string DETAIL_CARD_PATH = "Prefabs/UI/Card/CARD_Detail";

        /// <summary>
        /// Set by SetCardChore and read by AnimateNumber.
        /// </summary>
        int fromHealth;
        int toHealth;
        int fromAttack;
        int toAttack;

        CardData currentCard;
        int nextLevel;
    }
}
