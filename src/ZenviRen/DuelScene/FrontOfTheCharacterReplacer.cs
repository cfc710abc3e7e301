using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Puts an effect in front of a character: beside the character's figure, drawn right after
    /// it.
    /// </summary>
    public static class FrontOfTheCharacterReplacer
    {
        public static void TurnOn(GameObject effect, Character character)
        {
            var figure = character.FigureTransform;
            effect.transform.SetParent(figure.parent, true);
            effect.transform.SetSiblingIndex(figure.GetSiblingIndex() + 1);
        }
    }
}
