/*
 * Answers two region checks for the shop screens. Each asks the toy module for its country code
 * first; Japan then falls back to the "InJapan" config flag, and Korea falls back to running in
 * the editor.
 */
using Melvezo;

namespace ZenviRen.UI.Shop
{
    static class ShopHelper
    {
        public static bool IsJapan()
        {
            var toyModule = GameSystem.FindModule<ToyModule>();
            if (toyModule != null && toyModule.Country == ToyCountryCode.JP) // 일본 판단
                return true;
            if (GameSystem.Config.GetBool("InJapan"))
                return true;
            return false;
        }

        public static bool IsKorea()
        {
            var toyModule = GameSystem.FindModule<ToyModule>();
            if (toyModule != null && toyModule.Country == ToyCountryCode.KR)
                return true;
            if (UnityPlatform.IsEditor) // 에디터 강제 처리
                return true;
            return false;
        }
    }
}
