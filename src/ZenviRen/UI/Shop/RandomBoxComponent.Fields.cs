using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI.StateSelector;

namespace ZenviRen.UI.Shop
{
    public partial class RandomBoxComponent
    {
        /// <summary>
        /// The presentation's camera and canvas, and where they stood at Awake.
        /// </summary>
        public Camera MainCamera;
        public Canvas MainCanvas;
        public Vector3 InitialCameraPos { get; private set; }
        public Vector3 InitialCanvasPos { get; private set; }

        /// <summary>
        /// Where the cards are laid out, and the effects behind them.
        /// </summary>
        public Transform CardAnchor;
        public Transform BackgroundEffectAnchor;

        public Button LeftButton;
        public Button RightButton;
        public Button OpenAllButton;
        public Button ExitButton;
        public Text CardCountText;

        /// <summary>
        /// Sharing the picture: what the capture hides and shows.
        /// </summary>
        public Button ShareButton;
        public GameObject NonCaptureGroup;
        public GameObject CaptureGroup;

        /// <summary>
        /// The level-up of the shown card, and the money it costs.
        /// </summary>
        public StatusSelector UpgradeStatus;
        public Button UpgradeButton;
        public Text GoldPriceText;
        public Text ParticlePriceText;
        public StateSelector_V3 ParticlePriceIconSelector;
        public GameObject MoneyProfileGroup;
        public GameObject ExpIndicator;
    }
}
