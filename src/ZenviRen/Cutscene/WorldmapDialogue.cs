/*
 * Runs the world-map side of a DialogueBase cutscene. Initialize sets up the base, then loads the
 * world box templates. GetBoxTemplate picks from these by place, choosing a trio or duo layout
 * according to which other places hold boxes. Speech bubbles are placed relative to the speaker's
 * box. FireProjectile locks CutsceneController until its flight tween completes. FireProjectile
 * and ShakeBoxAll hand their tweens to the controller's tween keeper, and ribbons go through
 * RibbonMessage under one fixed type.
 */
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using ZenviRen.CommonTools;
using ZenviRen.UI;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// The cutscene dialogue on the world map: character boxes over a dimmed map, with attacks
    /// between boxes, hits, shakes and ribbons.
    /// </summary>
    public class WorldmapDialogue : DialogueBase
    {
        const float PROJECTILE_DURATION = 0.4f;
        const float SHAKE_DURATION = 0.5f;
        const float SHAKE_STRENGTH = 20f;
        /// <summary>
        /// ShowRibbon shows this type and HideRibbon looks up this same type, so a ribbon shown
        /// here is the one hidden.
        /// </summary>
        const RibbonMessage.Type RIBBON_TYPE = RibbonMessage.Type.RibbonC_1;

        public new void Initialize()
        {
            base.Initialize();

            templates = LoadTemplates("CharacterBox World");
        }

        /// <summary>
        /// Places 0 and 1 take their trio layout once a box stands at place 2 or 3; other places
        /// have none.
        /// </summary>
        public override CharacterBoxTemplateData GetBoxTemplate(int index)
        {
            switch (index)
            {
                case 0:
                    // With boxes at places 0, 1 and 2, place 0 takes the left-weighted trio
                    // layout. Place 1 keeps its duo layout, since place 3 is empty.
                    return GetBox(2) != null ? templates[CharacterBoxType.World1TrioLeftWeighted] : templates[CharacterBoxType.World1Duo];
                case 1:
                    return GetBox(3) != null ? templates[CharacterBoxType.World2Trio] : templates[CharacterBoxType.World2Duo];
                case 2:
                    return templates[CharacterBoxType.World3];
                case 3:
                    return templates[CharacterBoxType.World4];
                default:
                    Debug.LogError("WorldmapDialogue: no box place " + index);
                    return null;
            }
        }

        public override void OpenSpeechBubble(string key, string text)
        {
            if (IsBoxExist(key))
            {
                CharacterBox box = GetBox(key);
                // The bubble's local position is the box's local position plus the box's own
                // bubble offset, and the box's face pivot object is passed along.
                OpenSpeechBubble(key, box.transform.localPosition + box.GetSpeechBubbleOffset(), text, box.FacePivot.gameObject);
            }
            else
            {
                Debug.LogError("WorldmapDialogue: unknown speaker " + key);
            }
        }

        /// <summary>
        /// A projectile flies from one box to the other and bursts there; the cutscene waits for
        /// it.
        /// </summary>
        public void FireProjectile(string from, string to, string projectilePath, string hitEffectPath)
        {
            CharacterBox fromBox;
            CharacterBox toBox;
            // If either name has no box, the method returns before anything is locked or spawned.
            if (!TryGetBox(from, out fromBox) || !TryGetBox(to, out toBox))
            {
                Debug.LogError(string.Format("WorldmapDialogue: no box for {0} or {1}", from, to));
                return;
            }

            // The same key is freed in the completion callback once the projectile lands.
            CutsceneController.Lock("WorldmapDialogue.FireProjectile");
            var projectile = EffectTool.PlayLoop(projectilePath, transform);
            projectile.transform.localPosition = fromBox.LocalCenterPosition;
            var tween = projectile.transform.DOLocalMove(toBox.LocalCenterPosition, PROJECTILE_DURATION)
                .SetEase(Ease.InQuad)
                .OnComplete(() =>
                {
                    EffectTool.Destroy(projectile);
                    // A null or empty hit path skips the burst; the projectile is destroyed either
                    // way.
                    if (!string.IsNullOrEmpty(hitEffectPath))
                    {
                        var hit = EffectTool.PlayOnce(hitEffectPath, transform, true);
                        hit.transform.localPosition = toBox.LocalCenterPosition;
                    }
                    CutsceneController.Free("WorldmapDialogue.FireProjectile");
                });
            CutsceneController.EasyAddToTweenKeeper(tween);
        }

        public void HitCharacter(string target)
        {
            CharacterBox box;
            // An unknown target is ignored without logging.
            if (TryGetBox(target, out box))
            {
                box.PlayDamaged();
            }
        }

        public void ShakeBoxAll()
        {
            foreach (var box in characterBoxes)
            {
                // Empty places in characterBoxes are skipped.
                if (box != null)
                {
                    CutsceneController.EasyAddToTweenKeeper(box.transform.DOShakePosition(SHAKE_DURATION, SHAKE_STRENGTH));
                }
            }
        }

        public void ShowRibbon(string text)
        {
            RibbonMessage.Show(text, RIBBON_TYPE);
        }

        public void HideRibbon()
        {
            var ribbon = RibbonMessage.Get(RIBBON_TYPE);
            // If no ribbon of this type is shown, nothing happens.
            if (ribbon != null)
            {
                ribbon.HideRibbon();
            }
        }
    }
}
