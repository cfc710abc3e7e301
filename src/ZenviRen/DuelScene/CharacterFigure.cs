/*
 * Drives one duel character's billboard sprite and its effects. Initialize loads the card's
 * billboard sprite into Image and Glow, gives each its own material copy, records the starting
 * scale and turns the billboard toward the camera; every later tween (idle scaling, shake, damage
 * blink, selected glow, material properties) works on that state, so Initialize must run first.
 * Clear undoes it by unregistering, destroying both material copies and killing the idle tween. A
 * graphics-config broadcast with the CharacterScaling type starts or stops the idle animation.
 */
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using static ZenviRen.Data.DB;
using static ZenviRen.GraphicsConfigModule;
using ZenviRen.Presentation;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ZenviRen.DuelScene
{
    public partial class CharacterFigure : MonoBehaviour
    {
        public Material DefaultImageMaterial
        {
            get; private set;
        }
        public Material DefaultGlowMaterial
        {
            get;private set;
        }
        public bool SelectedGlowActive
        {
            get; private set;
        }

        [UnityHandler]
        void Awake()
        {
            this.RegisterObject();
        }

        public void Initialize(string cardName)
        {
            Image.SetActive(false);
            Glow.SetActive(false);

            var sprite = AssetBundleManager.LoadCardAsset<Sprite>(cardName, "billboard");
            Image.sprite = sprite;
            Glow.sprite = sprite;
            Image.type = Image.Type.Simple;
            Image.fillAmount = 0f;

            // Each figure gets its own material copy, so the SetFloat and keyword calls made by
            // the blink and property tweens never reach other figures that share the original
            // material. DontSave keeps the copies out of scene saving, and Clear destroys them.
            DefaultImageMaterial = Object.Instantiate(Image.material) as Material;
            DefaultImageMaterial.hideFlags = HideFlags.DontSave;
            Image.material = DefaultImageMaterial;

            DefaultGlowMaterial = Object.Instantiate(Glow.material) as Material;
            DefaultGlowMaterial.hideFlags = HideFlags.DontSave;
            Glow.material = DefaultGlowMaterial;
            Glow.color = new Color(1f, 1f, 1f, 0f); // 초기 투명 처리

            // Captured before any idle tween runs, so StartIdleAnimation always scales relative to
            // the resting size.
            initialScale = Transform.localScale;
            InitializeBillboards();
        }

        /// <summary>
        /// GetWorldCorners returns bottom-left then top-left, so corners 0 and 1 give the image's
        /// world height. The billboard is first turned to face along the camera's forward and up,
        /// then lifted half that height in its own space, then shifted in world space by the slot
        /// size: a size of (20, 10) moves it by (2, 0, -4).
        /// </summary>
        void InitializeBillboards()
        {
            var size = Slot.GetSize();

            Vector3[] imageWorldCorners = new Vector3[4];
            Image.rectTransform.GetWorldCorners(imageWorldCorners);
            float height = (imageWorldCorners[1] - imageWorldCorners[0]).magnitude;
            Billboard.transform.LookAt(Billboard.transform.position + gameCamera.transform.forward, gameCamera.transform.up);
            Billboard.transform.Translate(new Vector3(0f, height * 0.5f));
            Billboard.transform.Translate(new Vector3(size.x / 10f, 0f, -size.y * 4f / 10f), Space.World); // 20(m) * 1/2 = 10, 4:0.5(m)=8:1
        }

        public void Clear()
        {
            // Undoes the registration made in Awake before the materials are destroyed.
            this.UnregisterObject();
            Object.Destroy(DefaultImageMaterial);
            Object.Destroy(DefaultGlowMaterial);
            if (idleTween is not null)
                idleTween.Kill();
        }

        public Tween RequestShake(float duration, float shakeStrength, int shakeVibrato)
        {
            // Only one shake runs at a time: a call while shaking, or with a duration of zero or
            // less, returns null, and callers must handle that. The flag clears only when the
            // sequence reaches its final callback.
            if (!onShakePlaying && duration > 0f)
            {
                onShakePlaying = true;
                var seq = DOTween.Sequence();
                seq.Append(Image.transform.DOShakePosition(duration, shakeStrength, shakeVibrato));

                seq.AppendCallbackFix(() =>
                {
                    onShakePlaying = false;
                });

                return seq;
            }

            return null;
        }
        public Tween CreateMaterialPropertyTween(float start, float end, float duration, string propertyName)
        {
            // The start value is written at once, so the property is correct even before the
            // returned tween's first update.
            Image.material.SetFloat(propertyName, start);
            return start.ToFloat(end, duration, (t) =>
            {
                Image.material.SetFloat(propertyName, t);
            });
        }

        public void StartIdleAnimation()
        {
            var scale = this.initialScale * PresentationDataRepository.Data.Character.CharacterIdleScale;
            var ease = PresentationDataRepository.Data.Character.CharacterIdleEase;
            var duration = PresentationDataRepository.Data.Character.CharacterIdleDuration;

            // delay to make character animation be non sync
            var elapsedCycle = Time.timeSinceLevelLoad % (duration * 2f);
            // The delay waits for the next boundary of a full yoyo cycle (twice the duration)
            // counted from level load, plus a random 0 to 29 thirtieths of a cycle. With duration
            // 1 at time 5.5, the cycle is 2, elapsed is 1.5, and the delay is 0.5 plus k times
            // 0.0667 for k in 0..29.
            var delay = (duration * 2f) - elapsedCycle + ((duration * 2f / 30f) * Random.Range(0, 30));

            // Restarting after a stop would otherwise begin from whatever scale the killed tween
            // left.
            Transform.localScale = initialScale;
            // Loops forever between the resting and scaled size; the handle is kept so
            // StopIdleAnimation and Clear can kill it.
            idleTween = Transform.DOScale(scale, duration).SetEase(ease).SetLoops(-1, LoopType.Yoyo).SetDelay(delay);
        }
        public void StopIdleAnimation()
        {
            if (idleTween is not null)
                idleTween.Kill();
        }

        [Handler]
        void OnQualityChanged(GraphicsConfigChangedBroadcast msg)
        {
            if (msg.ConfigType == ConfigType.CharacterScaling)
            {
                // The flag is inverted: a true config value starts the idle animation and a false
                // one stops it.
                bool active = !msg.ConfigValue.GetValueBool();
                if (active)
                    StopIdleAnimation();
                else
                    StartIdleAnimation();
            }
        }

        public void TurnOnSelectedGlow()
        {
            // Killing a running fade-out first keeps its OnComplete from deactivating the glow
            // after it has been turned back on; the alpha reset makes every fade-in start from
            // transparent.
            ClearGlowTween();
            Glow.SetActive(true);
            Glow.color = Glow.color.OverrideAlpha(0f);
            glowTween = Glow.DOFade(1f, 0.15f);
            SelectedGlowActive = true;
            Presentation.Holder.Add(glowTween);
        }
        public void TurnOffSelectedGlow()
        {
            // Repeated calls while already off do nothing and don't restart the fade.
            if (!SelectedGlowActive)
                return;

            ClearGlowTween();
            glowTween = Glow.DOFade(0f, 0.15f);
            glowTween.OnComplete(() =>
            {
                Glow.SetActive(false);
            });
            SelectedGlowActive = false;
            Presentation.Holder.Add(glowTween);
        }
        void ClearGlowTween()
        {
            if (glowTween is not null)
                glowTween.Kill();
        }


        /// <summary>
        /// Three phases of duration / 3 each, so 0.9 gives 0.3 s per phase: brighten to white,
        /// raise the overlay ratio from 0 to 1 after enabling the overlay, then tint red while the
        /// ratio falls back to 0. The final callback disables the overlay and restores white.
        /// </summary>
        public Tween CreateDamagedColorBlink(float duration)
        {
            // set material properties
            var seq = DOTween.Sequence();
            var interval = duration / 3f; // brightness -> 0 -> -1 (red)

            // -> bright
            seq.Join(Image.DOColor(Color.white, interval));

            seq.AppendCallbackFix(() => SetActiveOverlayColor(true));
            seq.Join(CreateOverlayColorTween(0f, 1f, interval));

            // -> red
            seq.Append(Image.DOColor(Color.red, interval));

            // reset
            seq.Join(CreateOverlayColorTween(1f, 0f, interval));
            seq.AppendCallbackFix(() => SetActiveOverlayColor(false));
            return seq;
        }

        /// <summary>
        /// The float and the shader keyword are always set together so property and variant agree;
        /// turning off also resets the image color to undo the red tint.
        /// </summary>
        private void SetActiveOverlayColor(bool active)
        {
            if (active)
            {
                Image.material.SetFloat("_UseOverlayColor", 1f);
                Image.material.EnableKeyword("USE_OVERLAY_COLOR");
            }
            else
            {
                Image.material.SetFloat("_UseOverlayColor", 0f);
                Image.material.DisableKeyword("USE_OVERLAY_COLOR");
                Image.color = Color.white;
            }
        }

        private Tween CreateOverlayColorTween(float start, float end, float duration)
        {
            return CreateMaterialPropertyTween(start, end, duration, "_OverlayRatio");
        }

        /// <summary>
        /// Plays the mask effect under the billboard and places it one sibling index after this
        /// figure, then clones the billboard's Glow under this transform as its first sibling and
        /// fades it in over one second. Both objects are handed to the Character so their despawn
        /// and destruction follow its lifetime.
        /// </summary>
        public void ApplyMask()
        {
            var cardName = Character.Card.Name;
            var sprite = AssetBundleManager.LoadCardAsset<Sprite>(cardName, "billboard");

            // spawn mask effect
            var playableDirector = DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_FigureMask_N", this.Billboard);
            playableDirector.transform.SetSiblingIndex(Transform.GetSiblingIndex() + 1);
            var imageMask = playableDirector.transform.FindChildByName<Image>("ImageMask");
            imageMask.sprite = sprite; 
            
            var originalGlow = Billboard.FindChildByName("Glow");
            var clonedGlow = Object.Instantiate(originalGlow, Transform);
            var imageGlow = clonedGlow.GetComponent<Image>();
            imageGlow.color = imageGlow.color.OverrideAlpha(0f);
            imageGlow.DOFade(1f, 1f);
            clonedGlow.SetAsFirstSibling();
            clonedGlow.SetActive(true);

            Character.AddDespawnObject(playableDirector.gameObject);
            Character.AddDestroyObject(clonedGlow.gameObject);
        }

        /// <summary>
        /// Returns how long the break effect lasts so a caller can wait for it, or 0 when the
        /// spawned effect has no EffectController.
        /// </summary>
        public float PlayDestroy()
        {
            var effectObj = EffectTool.PlayOnce("Prefabs/FX/Fx_Billboard_Break_Morph_V2", this.Transform, true);
            var effectController = effectObj.GetComponent<EffectController>();
            if (effectController == null)
                return 0f;
            else
                return effectController.Duration;
        }
    }
}
