/*
 * Plays one-shot duel visual effects from prefabs under "Prefabs/FX". Each public method forwards
 * to one shared TriggerEffect instance. That instance spawns a prefab through EffectTool.PlayOnce
 * or DirectorTool.PlayOnce and then adjusts the spawned object: its position, sorting order or
 * rotation, or the card sprite or texture it shows, which it loads from AssetBundleManager. The
 * blink methods differ only in the prefab path, and in whether they load the card's "billboard"
 * asset or its "character" asset. The shared instance keeps no state, so calls may come in any
 * order.
 */
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;
using Melvezo;
using UiParticles;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene {
    internal static class EffectFactory {
        public static void SimpleHit(Transform to) {
            TRIGGER.SimpleHit(to);
        }

        public static void Slash(Transform to) {
            TRIGGER.Slash(to);
        }

        public static void Frenzy(Transform to, string cardName, string prefabPath = null) {
            TRIGGER.Frenzy(to, cardName, prefabPath);
        }

        public static void Explosion(Vector3 toPosition, Quaternion toRotation) {
            TRIGGER.Explosion(toPosition, toRotation);
        }

        /// <summary>
        /// A null character makes this a no-op. Otherwise the glow spawns under the character's
        /// figure image and shows that card's sprite.
        /// </summary>
        public static void WhiteBlink(Character character) {
            if (character == null) return;
            TRIGGER.BlinkInternal(character.FigureImageTransform, character.Card.Name, "Prefabs/FX/Fx_Duel_Billboard_StartGlow");
        }
        
        /// <summary>
        /// Same white glow, but it loads the card asset named by imageAssetName in place of the
        /// default "billboard" asset.
        /// </summary>
        public static void WhiteBlink(Character character, string imageAssetName) {
            if (character == null) return;
            TRIGGER.BlinkInternal(character.FigureImageTransform, character.Card.Name, "Prefabs/FX/Fx_Duel_Billboard_StartGlow", imageAssetName);
        }

        public static void RedBlink(Character character) {
            if (character == null) return;
            TRIGGER.BlinkInternal(character.FigureImageTransform, character.Card.Name, "Prefabs/FX/Fx_Duel_Billboard_StartGlow_Red");
        }

        public static void GreenBlink(Character character) {
            if (character == null) return;
            TRIGGER.BlinkInternal(character.FigureImageTransform, character.Card.Name, "Prefabs/FX/Fx_Duel_Billboard_StartGlow_Green");
        }

        public static void NavyBlink(Character character) {
            if (character == null) return;
            TRIGGER.BlinkInternal(character.FigureImageTransform, character.Card.Name, "Prefabs/FX/Fx_Duel_Billboard_StartGlow_Navy");
        }

        /// <summary>
        /// Unlike the character blinks, the leader blinks have no null check, so callers must pass
        /// a leader whose FigureImage is set.
        /// </summary>
        public static void RedBlinkLeader(Leader target) {
            TRIGGER.BlinkLeaderInternal(target.FigureImage.transform, target.Name, "Prefabs/FX/FX_Duel_Leader_StartGlow_Red");
        }

        public static void WhiteBlinkLeader(Leader target) {
            TRIGGER.BlinkLeaderInternal(target.FigureImage.transform, target.Name, "Prefabs/FX/FX_Duel_Leader_StartGlow");
        }

        public static void NoiseCharacter(Transform target, string cardName) {
            TRIGGER.NoiseCharacter(target, cardName);
        }

        /// <summary>
        /// Plays the named effect of Prefabs/FX under parent at the position and rotation.
        /// </summary>
        public static GameObject Get(string effectName, Transform parent, Vector3 position, Quaternion rotation, bool autoDestroy) {
            // The name is appended to the FX folder, so "Eff_Hit" becomes "Prefabs/FX/Eff_Hit".
            // Parent, position, rotation and autoDestroy are passed through unchanged.
            return EffectTool.PlayOnce("Prefabs/FX/" + effectName, parent, position, rotation, autoDestroy);
        }

        /// <summary>
        /// A single instance serves every call. It holds no fields, so sharing it carries no state
        /// between effects.
        /// </summary>
        private static readonly TriggerEffect TRIGGER = new TriggerEffect();

        abstract class EffectBase {
        }

        class TriggerEffect : EffectBase {
            public void SimpleHit(Transform to) {
                var effect = EffectTool.PlayOnce("Prefabs/FX/Eff_Hit", to);
                // Puts the hit effect exactly at the origin of the target transform.
                effect.transform.localPosition = Vector3.zero;
                // Adds a SortingGroup if it is missing and sets order 1, so the effect's renderers
                // sort as one group above order-0 renderers in the same layer.
                effect.gameObject.GetOrAddComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 1;
            }

            public void Slash(Transform to) {
                // The integer Random.Range excludes its max, so id is 1 or 2 and the prefab is
                // "...Attack01" or "...Attack02".
                var id = UnityEngine.Random.Range(1, 3);
                var prefab = $"Prefabs/FX/Fx_Duel_VillainsGame_Attack0{id}";

                // Range(0, 2) yields 0 or 1, so half the slashes are turned 180 degrees around Y.
                var r = UnityEngine.Random.Range(0, 2) != 0 ? 180 : 0;

                var effect = EffectTool.PlayOnce(prefab, to);
                var euler = effect.transform.localEulerAngles;
                effect.transform.localEulerAngles = euler.OverrideY(r);
            }

            public void Frenzy(Transform to, string cardName, string prefabPath = null) {
                string defaultPath = "Prefabs/FX/Fx_Duel_DraxArtherDouglas_Cry";
                // A null or empty prefabPath falls back to the default cry effect.
                string spawnPath = !prefabPath.IsNullOrEmpty() ? prefabPath : defaultPath;

                var spawned = DirectorTool.PlayOnce(spawnPath, to, overrideColor: true);
                // The spawned prefab must contain a child named "Fx_Image_Mask" that has an Image.
                // If it does not, the next lines fail on null.
                var cardImage = spawned.transform.FindChildByName("Fx_Image_Mask");
                var cardImageComponent = cardImage.GetComponent<Image>();
                cardImageComponent.sprite = AssetBundleManager.LoadCardAsset<Sprite>(cardName, "billboard");
            }
            
            public void Explosion(Vector3 toPosition, Quaternion toRotation) {
                var effect = EffectTool.PlayOnce("Prefabs/FX/Fx_RangedMissile_bullet_hit", toPosition, toRotation);
                effect.gameObject.GetOrAddComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 1;
            }
            
            /// <summary>
            /// The Image must sit on the spawned root itself. imageAssetName selects which of the
            /// card's assets becomes its sprite, and it defaults to "billboard".
            /// </summary>
            public void BlinkInternal(Transform target, string cardName, string effectName, string imageAssetName = "billboard") {
                var spawned = DirectorTool.PlayOnce(effectName, target, overrideColor: true);
                var cardImageComponent = spawned.GetComponent<Image>();
                cardImageComponent.sprite = AssetBundleManager.LoadCardAsset<Sprite>(cardName, imageAssetName);
            }

            /// <summary>
            /// Same as BlinkInternal, except that it always uses the card's "character" asset.
            /// </summary>
            public void BlinkLeaderInternal(Transform target, string cardName, string effectName) {
                var spawned = DirectorTool.PlayOnce(effectName, target, overrideColor: true);
                var cardImageComponent = spawned.GetComponent<Image>();
                cardImageComponent.sprite = AssetBundleManager.LoadCardAsset<Sprite>(cardName, "character");
            }

            public void NoiseCharacter(Transform target, string cardName) {
                var spawnGameObject = EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Coulson_ChangeNoise", target, true);
                var cardSprite = AssetBundleManager.LoadCardAsset<Sprite>(cardName, "character");
                var particles = spawnGameObject.GetComponentsInChildren<UiParticles.UiParticles>();
                foreach (var uiParticle in particles) {
                    // Each particle gets its own copy of its material, so the texture set below
                    // changes only this effect and not the shared material asset.
                    uiParticle.material = new UnityEngine.Material(uiParticle.material);
                    // Only the particle named "Fx_Figure_UnderNoise" receives the card texture;
                    // the other particles keep their copied material unchanged.
                    if (uiParticle.name == "Fx_Figure_UnderNoise") {
                        uiParticle.materialForRendering.SetTexture("_MainTex", cardSprite.texture);
                    }
                }
            }
        }
    }
}
