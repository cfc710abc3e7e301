/*
 * Wraps a UI Image as the backdrop of a character box, in one of three kinds: a flat color, a
 * battlefield sprite or a plain image sprite. The base constructor wraps the given Image in a
 * CharacterBoxBackgroundImage before the subclass body runs. That is why each subclass can set its
 * sprite or color through Image straight away. BackgroundType reports which of the three kinds was
 * built.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    public abstract class CharacterBoxBackground
    {
        public abstract CharacterBoxBackgroundType BackgroundType();
        public CharacterBoxBackgroundImage Image;

        public CharacterBoxBackground(Image imageComponent)
        {
            Image = new CharacterBoxBackgroundImage(imageComponent);
        }
    }

    public class CharacterBoxColorBackground : CharacterBoxBackground
    {
        public CharacterBoxColorBackground(Image imageComponent, Color color) : base(imageComponent)
        {
            // The sprite is cleared so that only the color shows; otherwise a sprite already on
            // the Image would stay visible, tinted by the new color.
            Image.ImageComponent.sprite = null;
            Image.ChangeColorTo(color);
        }

        public override CharacterBoxBackgroundType BackgroundType()
        {
            return CharacterBoxBackgroundType.Color;
        }
    }

    public class CharacterBoxBattlefieldBackground : CharacterBoxBackground
    {
        public CharacterBoxBattlefieldBackground(Image imageComponent, Sprite sprite) : base(imageComponent)
        {
            Image.ChangeSpriteTo(sprite);
        }

        public override CharacterBoxBackgroundType BackgroundType()
        {
            return CharacterBoxBackgroundType.BattlefieldBackground;
        }
    }

    public class CharacterBoxImageBackground : CharacterBoxBackground
    {
        public CharacterBoxImageBackground(Image imageComponent, Sprite sprite) : base(imageComponent)
        {
            Image.ChangeSpriteTo(sprite);
        }

        public override CharacterBoxBackgroundType BackgroundType()
        {
            return CharacterBoxBackgroundType.Image;
        }
    }
}
