/*
 * Puts one card image onto a configured set of targets. Image components get the sprite, while
 * UiParticles and Renderers get the sprite's texture as the main texture of their material. The
 * name and Character overloads load the sprite as a card asset first. The static overloads do the
 * same on a given GameObject, and do nothing when it is null or lacks this component.
 */
namespace ZenviRen.Presentation
{
	using System.Runtime.CompilerServices;
	using AssetBundle;
	using DG.Tweening.Core;
	using DuelScene;
	using UiParticles;
	using UnityEngine;
	using UnityEngine.UI;

	internal partial class MainTextureTargetContainer : MonoBehaviour
	{
		public void Apply(Character character, string assetName = "billboard")
		{
			// A null character is ignored; the name overload has no such check and always loads.
			if (character == null)
			{
				return;
			}

			Apply(LoadCardImage(character.Card.Name, assetName));
		}

		public void Apply(string characterName, string assetName = "billboard")
		{
			Apply(LoadCardImage(characterName, assetName));
		}

		public void Apply(Sprite sprite)
		{
			foreach (Image target in ImageTargets)
			{
				if (target != null)
				{
					target.sprite = sprite;
				}
			}

			foreach (var target in UiParticleTargets)
			{
				if (target != null)
				{
					// A new Material copy is made before the texture is set, so the change stays
					// on this target; each call makes another copy.
					target.material = new Material(target.material);
					target.material.mainTexture = sprite.texture;
				}
			}

			foreach (Renderer target in Renderers)
			{
				if (target != null)
				{
					target.material = new Material(target.material);
					target.material.mainTexture = sprite.texture;
				}
			}
		}

		public void ApplyTextureUIParticle(Texture texture)
		{
			foreach (var target in UiParticleTargets)
			{
				if (target != null)
				{
					target.material = new Material(target.material);
					target.material.mainTexture = texture;
				}
			}
		}

		private Sprite LoadCardImage(string characterName, string assetName = "billboard")
		{
			// assetName chooses which asset of the card is loaded, "billboard" by default.
			return AssetBundleManager.LoadCardAsset<Sprite>(characterName, assetName);
		}

		public static void Apply(GameObject obj, Sprite sprite)
		{
			if (obj == null)
			{
				return;
			}

			var self = obj.GetComponent<MainTextureTargetContainer>();
			if (self != null)
			{
				self.Apply(sprite);
			}
		}

		public static void Apply(GameObject obj, Character character, string assetName = "billboard")
		{
			if (obj == null)
			{
				return;
			}

			var self = obj.GetComponent<MainTextureTargetContainer>();
			if (self != null)
			{
				self.Apply(character, assetName);
			}
		}

		public static void Apply(GameObject obj, string characterName, string assetName = "billboard")
		{
			if (obj == null)
			{
				return;
			}

			var self = obj.GetComponent<MainTextureTargetContainer>();
			if (self != null)
			{
				self.Apply(characterName, assetName);
			}
		}
	}
}
