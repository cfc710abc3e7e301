using System;
using System.Reflection;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen.Data;
using ZenviRen.Localization;

namespace Program.Tests.Localization
{
    /// <summary>
    /// A Text given a key through SetTextTranslator shows the key's text in the target
    /// language, and in the language's font, and follows each language switch.
    /// </summary>
    public class LocalizationTests : IDisposable
    {
        public LocalizationTests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
            GameSystem.Initialize();
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        static Text MakeLabel(string authored)
        {
            var text = new GameObject("Label").AddComponent<Text>();
            text.font = Resources.Load<Font>("Fonts/NotoSans-Medium");
            text.text = authored;
            return text;
        }

        [Fact]
        public void LanguageSwitchTranslatesTheTextAgain()
        {
            // The language menus keep the choice here; the tables' load reads it.
            PlayerPrefs.SetInt("TargetLanguage", (int)Language.English);
            DB.PreAssetBundleInit();

            var text = MakeLabel("-");
            text.SetTextTranslator("Text/Button/Confirm");
            Assert.Equal("Confirm", text.text);

            DB.LocalizationDataRepository.TargetLanguage = Language.Korean;
            Assert.Equal("확인", text.text);
            Assert.Equal("NotoSansCJKtc-Medium", text.font.name);

            DB.LocalizationDataRepository.TargetLanguage = Language.Japanese;
            Assert.Equal("確認", text.text);
        }

        [Fact]
        public void TextMeshLabelFollowsTheLanguage()
        {
            PlayerPrefs.SetInt("TargetLanguage", (int)Language.English);
            DB.PreAssetBundleInit();

            // A 3D label: a TextMesh and no Text, its translator's key laid out as in the scene.
            var label = new GameObject("Label").AddComponent<TextMesh>();
            var translator = label.gameObject.AddComponent<TextTranslator>();
            typeof(TextTranslator).GetField("key", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(translator, "Text/Button/Confirm");

            DB.LocalizationDataRepository.TargetLanguage = Language.Korean;
            Assert.Equal("확인", label.text);
        }

        [Fact]
        public void MissingTextsFallBack()
        {
            PlayerPrefs.SetInt("TargetLanguage", (int)Language.Korean);
            DB.PreAssetBundleInit();
            Assert.Equal(Language.Korean, DB.LocalizationDataRepository.TargetLanguage);

            // A key with no Korean text shows its English one.
            var name = MakeLabel("-");
            name.SetTextTranslator("CardData/SpiderManPeterParker/CurrentAlias");
            Assert.Equal("Spider-Man", name.text);

            // An unknown key leaves the text shown.
            name.SetTextTranslator("Text/NoSuchKey");
            Assert.Equal("Spider-Man", name.text);
        }
    }
}
