/*
 * Queues a shot that restyles TargetCharacter's box background according to BackgroundType: the
 * battlefield background, a solid BackgroundColor, or the image at BackgroundImagePath.
 */
using IxmeZa;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace ZenviRen.Cutscene.Take
{
	public class ChangeCharacterBoxBG : TakeBase
	{
		[JsonProperty]
		public string TargetCharacter;

		/// <summary>
		/// Private, yet still read from JSON through JsonProperty, where StringEnumConverter
		/// expects the enum member name.
		/// </summary>
		[JsonProperty]
		[JsonConverter(typeof(StringEnumConverter))]
		private CharacterBoxBackgroundType BackgroundType;

		[JsonProperty]
		public string BackgroundImagePath;

		[JsonProperty]
		[JsonConverter(typeof(ColorJsonConverter))]
		public Color BackgroundColor;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(delegate
			{
				switch (BackgroundType)
				{
				case CharacterBoxBackgroundType.BattlefieldBackground:
					dialogue.ChangeBoxBackgroundToBattlefieldBackground(TargetCharacter);
					break;
				case CharacterBoxBackgroundType.Color:
					dialogue.ChangeBoxBackgroundToColorBackground(TargetCharacter, BackgroundColor);
					break;
				case CharacterBoxBackgroundType.Image:
					dialogue.ChangeBoxBackgroundToImageBackground(TargetCharacter, BackgroundImagePath);
					break;
				// Any other enum value falls back to the color background; an unset
				// BackgroundColor is default(Color), with all components zero.
				default:
					dialogue.ChangeBoxBackgroundToColorBackground(TargetCharacter, BackgroundColor);
					break;
				}
			});
		}
	}
}
