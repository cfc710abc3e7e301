/*
 * Keeps one TextTranslator reference for TextSynchronization.
 */
using ZenviRen.Localization;

namespace ZenviRen.UI
{
    public partial class TextSynchronization
    {
        TextTranslator textTranslator;
    }
}
