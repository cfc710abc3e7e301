using UnityEngine;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    partial class TriggerShotModule
    {
        Transform blade;

        /// <summary>
        /// White Tiger's blade: one object under Root, made hidden on first use; its handler shows
        /// it where the blade is drawn.
        /// </summary>
        Transform Blade
        {
            get
            {
                if (blade == null)
                {
                    blade = EffectPrefabPool.Spawn("Prefabs/FX/Fx_Duel_WhiteTiger_Blade", Root).transform;
                    blade.gameObject.SetActive(false);
                }
                return blade;
            }
        }

        /// <summary>
        /// PlayDamaged, with a black backing flashed behind the character's figure.
        /// </summary>
        void PlayDamaged_WithBlackBack(Character character, CharacterHitData hitData)
        {
            if (character == null)
            {
                return;
            }

            var back = EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Hit_BlackBack", character.CharacterCenterTransform);
            if (back != null)
            {
                // First among the figure's children, so it draws behind the figure.
                back.transform.SetAsFirstSibling();
            }
            PlayDamaged(character, hitData);
        }
    }
}
