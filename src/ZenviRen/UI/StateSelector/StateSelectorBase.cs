/*
 * Per-component setting records: each pairs a stored value with a Use flag, and Apply writes only
 * the values whose flag is set to the referenced component. Every record type derives from
 * BaseProperty, which holds the target component and offers a memberwise Clone.
 */
using System;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.StateSelector
{
	internal class StateHelper
	{
	}
	internal abstract class BaseProperty<TC> where TC : Component
	{
		public TC Component;

		public BaseProperty<TC> Clone()
		{
			// The copy is shallow: it points at the same Component and, in the record types here,
			// shares their references such as Sprite.
			return (BaseProperty<TC>)MemberwiseClone();
		}

		public abstract void Apply();
	}

	// GameObject 설정
	[Serializable]
	internal class GameObjectProperty : BaseProperty<Transform>
	{
		public bool Active;
		public bool UseActive;

		public override void Apply()
		{
			if (UseActive)
			{
				Component.SetActive(Active);
			}
		}
	}

	// StateSelector 설정
	[Serializable]
	internal class StateSelectorProperty : BaseProperty<StateSelector_V3>
	{
		public string StateName;
		public bool UseStateName;

		public override void Apply()
		{
			if (UseStateName)
			{
				Component.Set(StateName);
			}
		}
	}

	// TweenSelector 설정
	[Serializable]
	internal class TweenSelectorProperty : BaseProperty<TweenSelector_V3>
	{
		public string TweenName;
		public bool UseTweenName;

		public override void Apply()
		{
			if (UseTweenName)
			{
				Component.Set(TweenName);
			}
		}
	}

	// RectTransform 설정
	[Serializable]
	internal class RectTransformProperty : BaseProperty<RectTransform>
	{
		public Vector3 LocalPosition;
		public bool UseLocalPosition;

		public Quaternion Rotation;
		public bool UseRotation;

		public Vector3 LocalScale;
		public bool UseLocalScale;

		public override void Apply()
		{
			if (UseLocalPosition)
			{
				Component.localPosition = LocalPosition;
			}

			if (UseRotation)
			{
				// Rotation is applied in world space, while position and scale are applied as
				// local values.
				Component.rotation = Rotation;
			}

			if (UseLocalScale)
			{
				Component.localScale = LocalScale;
			}
		}
	}

	// 그래픽 속성
	[Serializable]
	internal class GraphicProperty : BaseProperty<Graphic>
	{
		public Color Color;
		public bool UseColor;

		public override void Apply()
		{
			if (UseColor)
			{
				Component.color = Color;
			}
		}
	}

	// Text 설정
	[Serializable]
	internal class TextProperty : BaseProperty<Text>
	{
		public string Text;
		public bool UseText;

		public int FontSize;
		public bool UseFontSize;

		public override void Apply()
		{
			if (UseText)
			{
				// Text that exists as a localization key is replaced by its translation. Any other
				// text is written as it is.
				if (LocalizationDataRepository.Contains(Text) == true)
				{
					FontManager.CheckDefaultFont(Component).text = LocalizationDataRepository.TranslateText(Text);
				}
				else
				{
					FontManager.CheckDefaultFont(Component).text = Text;
				}
			}
			if (UseFontSize)
			{
				Component.fontSize = FontSize;
			}
		}
	}

	// Image 설정
	[Serializable]
	internal class ImageProperty : BaseProperty<Image>
	{
		public Sprite Sprite;
		public bool UseSprite;
		public bool UseNativeSize = true;

		public override void Apply()
		{
			if (UseSprite)
			{
				Component.sprite = Sprite;
				// Native size is applied only when a sprite is being set, so UseNativeSize has no
				// effect on its own.
				if (UseNativeSize == true)
				{
					Component.SetNativeSize();
				}
			}
		}
	}

	// Selectable 설정
	[Serializable]
	internal class SelectableProperty : BaseProperty<Selectable>
	{
		public bool Interactable;
		public bool UseInteractable;

		public override void Apply()
		{
			if (UseInteractable)
			{
				Component.interactable = Interactable;
			}
		}
	}
}
