/*
 * These xUnit tests check the setting descriptions written to the config file, with
 * Globals.Instance set to fake the game language. They cover the built-in Chinese text, pack files
 * in the lang folder that name themselves and translate some keys, and Auto, where the game
 * language picks the text.
 */
using System.IO;
using BepInEx;
using Obeliskial_Options;
using Xunit;

namespace Tests
{
    public class LanguageTests
    {
        /// <summary>
        /// These are the English descriptions exactly as Options passes them to Loc.D, and pack
        /// lines use them as keys.
        /// </summary>
        private const string DisablePatches = "Startup troubleshooting switch: when true, the mod loads but applies no Harmony patches, so it cannot affect the game at all. Set it back to false (or delete this line) to restore functionality. Requires a game restart.";
        private const string AlwaysSucceed = "Every event roll succeeds, no matter how bad the roll would have been. The dice shown on screen may not match the result.";
        private const string GuaranteedCritical = "Every event roll is a critical success. Events that have a dedicated critical-success branch use it; events without one simply succeed. Implies 'Always Succeed Event Rolls'.";
        private const string ChineseAlwaysSucceed = "## 所有事件掷骰必定成功，无论点数多低。屏幕上的骰子显示可能与最终结果不一致。";

        private static void GameLanguage(string code) => Globals.Instance = new Globals { CurrentLang = code };

        [Fact]
        public void ChineseConfigLanguageWritesChineseDescriptions()
        {
            GameLanguage("en");
            string cfg = Plugin.Start("[Options]\nConfig Language = 中文\n");
            Assert.Contains("## 启动排障开关：为 true 时", cfg);
            Assert.Contains(ChineseAlwaysSucceed, cfg);
            Assert.DoesNotContain(AlwaysSucceed, cfg);
            // Starting also writes a readme into the plug-in's lang folder under the config path.
            Assert.True(File.Exists(Path.Combine(Paths.ConfigPath, Options.GUID, "lang", "_readme.txt")));
        }

        [Fact]
        public void PackFileIsOfferedUnderItsNameAndTranslates()
        {
            GameLanguage("en");
            // The pack uses both line forms the tests rely on: English then a tab, and English
            // then " ||| ", each followed by the translation.
            string cfg = Plugin.Start("[Options]\nConfig Language = Français\n",
                ("fr.txt", "# a comment\n  # an indented comment\n!name Français\n" + DisablePatches + "\tInterrupteur de dépannage.\n" + AlwaysSucceed + " ||| Chaque jet réussit.\n"),
                ("de.txt", "# no entries yet\n"));
            // The de.txt pack has no entries and is left out of the list. Français comes from the
            // pack's !name line, not from its file name.
            Assert.Contains("# Acceptable values: Auto, English, 中文, Français\n", cfg);
            Assert.Contains("## Interrupteur de dépannage.\n", cfg);
            Assert.Contains("## Chaque jet réussit.\n", cfg);
            // A key the pack lacks stays English.
            Assert.Contains("## " + GuaranteedCritical, cfg);
        }

        [Fact]
        public void AutoAndUnknownValuesFollowTheGameLanguage()
        {
            GameLanguage("zh-CN");
            Assert.Contains(ChineseAlwaysSucceed, Plugin.Start());
            // Klingon matches no choice, so it is treated like Auto.
            Assert.Contains(ChineseAlwaysSucceed, Plugin.Start("[Options]\nConfig Language = Klingon\n"));
            // Traditional Chinese prefers a zh-tw pack to the built-in Simplified one.
            GameLanguage("zh-Hant");
            Assert.Contains("## 每次擲骰都成功。\n", Plugin.Start("", ("zh-tw.txt", AlwaysSucceed + "\t每次擲骰都成功。\n")));
        }
    }
}
