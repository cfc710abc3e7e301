/*
 * Sets up the random box screen root. It registers with GameSystem on Awake and unregisters on
 * destroy. Until other code turns them on, it hides the navigation, count, upgrade, price and
 * profile widgets. It also records the camera and canvas start positions and connects the share
 * button to a screen capture.
 */
using ZenviRen.Localization;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Shop
{
    public partial class RandomBoxComponent : MonoBehaviour
    {
        private void Awake()
        {
            GameSystem.RegisterObject(this);

            LeftButton.SetActive(false);
            RightButton.SetActive(false);
            CardCountText.SetActive(false);

            InitialCameraPos = MainCamera.transform.localPosition;
            InitialCanvasPos = MainCanvas.transform.localPosition;

            ShareButtonHelper shareButtonHelper = ShareButton.GetOrAddComponent<ShareButtonHelper>();

            // The share image is made only when sharing starts: the capture gets NonCaptureGroup
            // and the share button in one array, CaptureGroup in the other, and then calls
            // onComplete.
            shareButtonHelper.ImageFileForSharing = (onComplete) =>
            {
                shareButtonHelper.CaptureFileForSharing(new GameObject[] { NonCaptureGroup, ShareButton.gameObject }, new GameObject[] { CaptureGroup }, onComplete);
            };

            UpgradeStatus.gameObject.SetActive(false);
            UpgradeButton.gameObject.SetActive(false);
            GoldPriceText.gameObject.SetActive(false);
            ParticlePriceText.gameObject.SetActive(false);
            ParticlePriceIconSelector.gameObject.SetActive(false);

            MoneyProfileGroup.SetActive(false);
            ExpIndicator.SetActive(false);
        }

        /// <summary> 카드 카운트 텍스트 설정 </summary>
        public void SetCardCountText(int current, int total)
        {
            // With current 3 and total 10 the text reads 3/10.
            FontManager.CheckDefaultFont(CardCountText).text = current + "/" + total;
        }

        private void OnDestroy()
        {
            GameSystem.UnregisterObject(this);
        }
    }
}
