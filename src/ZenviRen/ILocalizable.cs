/*
 * Contract for supplying localizable texts as a list from GetLocalizableTexts.
 */
using System.Collections.Generic;
namespace ZenviRen
{
    /// <summary>
    /// ローカライズ可能なテキストを提供する
    /// </summary>
    public interface ILocalizable
    {
        List<LocalizableText> GetLocalizableTexts();
    }
}
