namespace ZenviRen.UI
{
	using Melvezo;
	using IxmeZa;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;


	/// <summary>
	/// 지정된 이미지와 <see cref="UnityEngine.UI.Image"/> 컴포넌트 또는 <see cref="RemapImage"/> 컴포넌트의 상태를 동기화합니다.
	/// </summary>
	[ExecuteInEditMode]
	public class ImageSynchronization : UIBehaviour
	{
		[SerializeField]
		private Image targetImage = null;
		[SerializeField]
		private RemapImage targetRemap = null;

		private Image image;
		private RemapImage remap;

		/// <summary>
		/// Caches this object's own Image and RemapImage; either may be null. Awake also runs in
		/// the editor because of ExecuteInEditMode.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			image = GetComponent<Image>();
			remap = GetComponent<RemapImage>();
		}
	}
}
