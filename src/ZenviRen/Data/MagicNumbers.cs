/*
 * Card image height constants and their ratio, 711 / 1024 ≈ 0.694, which is computed once at type
 * initialization.
 */
namespace ZenviRen.Data
{
    public static class MagicNumbers
    {
        /*--기획데이터 참조 수치들--*/
        public static readonly float OLD_CARDIMAGE_HEIGHT = 711f;
        public static readonly float CARDIMAGE_HEIGHT = 1024f;

        /*--이외 수치들--*/
        public static readonly float OLDTOCARD_RATIO = OLD_CARDIMAGE_HEIGHT / CARDIMAGE_HEIGHT;
    }
}
