using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The all-out attack lays its screen-space parts out on a base screen of 720x1280. The screen
    /// is scaled to the base screen's width, so a screen taller than 9:16 gives a scaled base
    /// screen taller than 1280 (1080x2400 gives 720x1600).
    /// </summary>
    public class AllOutAttackScreenSizeUtility
    {
        /// <summary>
        /// Base screen units per screen pixel.
        /// </summary>
        private readonly float screenScale;

        public AllOutAttackScreenSizeUtility()
        {
            BaseScreenSize = new Vector2(720f, 1280f);
            screenScale = BaseScreenSize.x / Screen.width;
            ScaledBaseScreenSize = new Vector2(Screen.width, Screen.height) * screenScale;
        }

        public Vector2 BaseScreenSize { get; private set; }

        /// <summary>
        /// The screen's size in base screen units.
        /// </summary>
        public Vector2 ScaledBaseScreenSize { get; private set; }

        /// <summary>
        /// A world position as the main camera shows it, in base screen units from the screen's
        /// lower left corner.
        /// </summary>
        public Vector2 CalculatePositionInBaseScreenSpace(Vector3 positionInWorldSpace)
        {
            return RectTransformUtility.WorldToScreenPoint(Camera.main, positionInWorldSpace) * screenScale;
        }
    }
}
