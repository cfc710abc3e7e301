using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    public partial class CharacterBox
    {
        /// <summary>
        /// A background image is scaled up by this much beyond its texture, so its corner reaches
        /// past the box's.
        /// </summary>
        const float BG_SCALE_UP_FACTOR = 1.2f;

        [SerializeField] Image figureImage;
        [SerializeField] Text nameText;
        [SerializeField] Image backgroundImage;
        /// <summary>
        /// Opens the character's profile; shown only for boxes made from a card.
        /// </summary>
        [SerializeField] Button aboutCharacterButton;

        CharacterBoxBackground Background;
        CharacterBoxTemplateData template;
        /// <summary>
        /// Where the box comes from and leaves to, outside the canvas along the template's
        /// vanishing direction.
        /// </summary>
        Vector3 offscreenPosition;

        /// <summary>
        /// Where an effect inside the box is parented: the box's mask (not scaled or moved with
        /// the figure) or the figure itself.
        /// </summary>
        public enum EffectParent
        {
            Mask,
            Figure,
        }
    }
}
