/*
 * Checks the settings files, the language texts and menu markup, and the shoe size conversions
 * against the static state shared in Global, LngTextProvider and UnitConversion. The constructor
 * points both settings directories into a new temporary folder for each test instance, so every
 * save and read in a test touches only that test's files. Dispose puts LngTextProvider back on the
 * program's own languages and then deletes the folder. Tests that use the small test languages
 * call InitializeTestLanguages before they set CurrentLanguage. The Global collection keeps these
 * classes from running in parallel, because they all rewrite the same static directories.
 */
using System;
using System.IO;
using JaldeVia;
using JaldeVia.FsApplicationCore;
using Xunit;

namespace FootSteps.Tests
{
    /// <summary>
    /// The settings files, the texts and the shoe sizes, as the program's windows use them. Each
    /// test has its own folders in the temporary folder.
    /// </summary>
    [Collection("Global")]
    public class FoundationTests : IDisposable
    {
        /// <summary>
        /// Menu markup: a German resource key inside [res] and the English text after en-US. As the
        /// two markup tests show, TranslateMarkup picks one of them depending on the current
        /// language and the loaded language files.
        /// </summary>
        private const string QuitMarkup = "[lang]de-DE[/lang][res]Resource_MenuItem_Quit[/res][lang]en-US[/lang]Quit[lang]/en-US[/lang]";

        /// <summary>
        /// A GUID without hyphens makes the folder unique for each test, since xUnit creates a new
        /// instance of the class for every test.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "FoundationTests_" + Guid.NewGuid().ToString("N"));

        public FoundationTests()
        {
            // Local settings land in Local/settings.xml and global settings in
            // Database/settings.xml, as the first test checks, so both files live in the temporary
            // folder.
            Global.LocalSettingsDirectory = Path.Combine(m_Folder, "Local");
            Global.DatabaseDirectory = Path.Combine(m_Folder, "Database");
        }

        public void Dispose()
        {
            // Tests may load test languages from the temporary folder, which is deleted below.
            // Reloading the program's own languages and choosing English keeps LngTextProvider
            // usable for the tests that follow.
            LngTextProvider.Initialize(AppContext.BaseDirectory);
            LngTextProvider.CurrentLanguage = "English";
            if (Directory.Exists(m_Folder))
            {
                Directory.Delete(m_Folder, true);
            }
        }

        /// <summary>
        /// Languages with a text in both, one only in English and, for German, a menu key.
        /// </summary>
        private void InitializeTestLanguages()
        {
            // Initialize is given the Program folder and reads the Languages folder below it; the
            // file names become the language names that GetLanguages returns.
            string directory = Path.Combine(m_Folder, "Program", "Languages");
            Directory.CreateDirectory(directory);
            File.WriteAllText(Path.Combine(directory, "English.xml"),
                "<Language><Text Key=\"Both\">Both</Text><Text Key=\"OnlyEnglish\">English</Text><Text Key=\"TextCushion\">Cushion</Text></Language>");
            File.WriteAllText(Path.Combine(directory, "German.xml"),
                "<Language><Text Key=\"Both\">Beide</Text><Text Key=\"MenuItem_Quit\">Schluss</Text></Language>");
            LngTextProvider.Initialize(Path.Combine(m_Folder, "Program"));
        }

        [Fact]
        public void SettingsAreReadBackFromTheLocalAndTheGlobalFile()
        {
            // Fields with mixed signs check that a structured value round-trips field by field,
            // not only as a single number.
            FsPadding correction = new FsPadding { Left = 1, Top = -2, Right = 3, Bottom = 4 };

            Global.SaveLocalConfigSetting("CsvExportSeparatorChar", '\t');
            Global.SaveLocalConfigSetting("WindowState", WndState.Maximized);
            Global.SaveGlobalConfigSetting("MeasuringCorrection2D", correction);
            Global.SaveGlobalConfigSetting("ArchColorLimitFactor", 0.35f);
            // This value is saved through FeetScanApplication and read through Global, so both
            // write the same global file. The embedded line break checks that a multi-line value
            // survives the round trip.
            FeetScanApplication.SaveGlobalConfigSetting("SiteInfo", "Shop" + Environment.NewLine + "Floor 2");

            Assert.True(File.Exists(Path.Combine(m_Folder, "Local", "settings.xml")));
            Assert.True(File.Exists(Path.Combine(m_Folder, "Database", "settings.xml")));
            Assert.Equal('\t', Global.ReadLocalConfigSetting("CsvExportSeparatorChar", ';'));
            Assert.Equal(WndState.Maximized, Global.ReadLocalConfigSetting("WindowState", WndState.Normal));
            Assert.Equal(correction, Global.ReadGlobalConfigSetting("MeasuringCorrection2D", new FsPadding()));
            Assert.Equal(0.35f, Global.ReadGlobalConfigSetting("ArchColorLimitFactor", 0f));
            Assert.Equal("Shop" + Environment.NewLine + "Floor 2", Global.ReadGlobalConfigSetting<string>("SiteInfo", null));
            // Each file has only its own settings.
            Assert.Equal(0f, Global.ReadLocalConfigSetting("ArchColorLimitFactor", 0f));
        }

        [Fact]
        public void NullRemovesASettingAndAnUnreadableValueGivesTheDefault()
        {
            Global.SaveLocalConfigSetting("HomeLinkTitle", "Home");
            // Saving null deletes the entry, so the read below falls back to its default instead
            // of returning null or the earlier "Home".
            Global.SaveLocalConfigSetting<string>("HomeLinkTitle", null);
            // A string is stored where the read below asks for an int. The read can't convert
            // "ten", so it returns the default 10 instead of throwing.
            Global.SaveLocalConfigSetting("BackgroundImageDisplayTime", "ten");

            Assert.Equal("none", Global.ReadLocalConfigSetting("HomeLinkTitle", "none"));
            Assert.Equal(10, Global.ReadLocalConfigSetting("BackgroundImageDisplayTime", 10));
        }

        [Fact]
        public void DatabaseSettingsAreKeptInTheLocalFile()
        {
            // After the save, both directories are changed, so the load must restore them from the
            // local file. That file stays reachable because LocalSettingsDirectory is not changed.
            Global.DataDirectory = Path.Combine(m_Folder, "Database", "Data");
            FeetScanApplication.SaveDatabaseSettings();
            string saved = Global.DatabaseDirectory;
            Global.DatabaseDirectory = Path.Combine(m_Folder, "Elsewhere");
            Global.DataDirectory = null;

            FeetScanApplication.LoadDatabaseSettings();

            Assert.Equal(saved, Global.DatabaseDirectory);
            Assert.Equal(Path.Combine(m_Folder, "Database", "Data"), Global.DataDirectory);
        }

        [Fact]
        public void TextsComeFromTheLanguageThenEnglishThenTheKey()
        {
            InitializeTestLanguages();
            // A lower-case name: setting it matches the German file, as the next assertion shows.
            LngTextProvider.CurrentLanguage = "german";

            Assert.Equal("German", LngTextProvider.CurrentLanguage);
            Assert.Equal(new[] { "English", "German" }, LngTextProvider.GetLanguages());
            Assert.Equal("Beide", LngTextProvider.GetText("Both"));
            // German lacks OnlyEnglish, so the English text is used. "Missing" is in neither file,
            // so the key itself comes back.
            Assert.Equal("English", LngTextProvider.GetText("OnlyEnglish"));
            Assert.Equal("Missing", LngTextProvider.GetText("Missing"));
        }

        [Fact]
        public void CustomisedTextHoldsForEveryLanguageUntilReset()
        {
            InitializeTestLanguages();
            LngTextProvider.CurrentLanguage = "German";

            // The customised text is stored as a global setting under the same key and takes
            // precedence over the language files.
            LngTextProvider.SetCustomizableText("TextCushion", "Soft insole");
            Assert.Equal("Soft insole", LngTextProvider.GetText("TextCushion"));
            Assert.Equal("Soft insole", Global.ReadGlobalConfigSetting<string>("TextCushion", null));

            // Null removes the setting again. German has no TextCushion, so the English fallback
            // "Cushion" is shown.
            LngTextProvider.SetCustomizableText("TextCushion", null);
            Assert.Equal("Cushion", LngTextProvider.GetText("TextCushion"));
            // The language's own text, saved as shown, is no replacement.
            LngTextProvider.SetCustomizableText("TextCushion", "Cushion");
            Assert.Null(Global.ReadGlobalConfigSetting<string>("TextCushion", null));
            // GetCustomizableTextNames yields 22 names.
            Assert.Equal(22, new System.Collections.Generic.List<string>(LngTextProvider.GetCustomizableTextNames()).Count);
        }

        [Fact]
        public void MenuMarkupShowsTheTextOfTheLanguage()
        {
            // Uses the program's own language files from the output folder instead of the test
            // languages, so real translations such as "Beenden" are found.
            LngTextProvider.Initialize(AppContext.BaseDirectory);

            LngTextProvider.CurrentLanguage = "German";
            Assert.Equal("Beenden", LngTextProvider.TranslateMarkup(QuitMarkup));
            Assert.Equal("Scannereinstellungen", LngTextProvider.TranslateMarkup(
                "[lang]de-DE[/lang][res]Resource_MenuItem_ScannerSettings[/res][lang]en-US[/lang]Scanner settings"));

            LngTextProvider.CurrentLanguage = "English";
            Assert.Equal("Quit", LngTextProvider.TranslateMarkup(QuitMarkup));
            // The en-US part here is empty, so "Languages" has to come from the English language
            // file rather than from the markup itself.
            Assert.Equal("Languages", LngTextProvider.TranslateMarkup(
                "[lang]de-DE[/lang][res]Resource_MenuItemLanguages[/res][lang]en-US[/lang][/lang]"));
            // Text without markup passes through unchanged.
            Assert.Equal("MP", LngTextProvider.TranslateMarkup("MP"));
        }

        [Fact]
        public void MenuMarkupFallsBackToItsEnglishText()
        {
            InitializeTestLanguages();
            LngTextProvider.CurrentLanguage = "English";

            // English has no MenuItem_Quit here: the markup's own English text is shown.
            Assert.Equal("Quit", LngTextProvider.TranslateMarkup(QuitMarkup));
            LngTextProvider.CurrentLanguage = "German";
            // The German test file has MenuItem_Quit, so the [res] key without its Resource_
            // prefix is found there and wins over the markup's English text.
            Assert.Equal("Schluss", LngTextProvider.TranslateMarkup(QuitMarkup));
        }

        [Fact]
        public void ShoeSizesConvertBothWays()
        {
            // 254 mm are 30 barleycorns and 38.1 Paris points.
            Assert.Equal(25.4f, UnitConversion.MmToMondoPoint(254), 3);
            Assert.Equal(254f, UnitConversion.MondoPointToMm(25.4f), 3);
            Assert.Equal(38.1f, UnitConversion.MmToEuropeanRaw(254), 3);
            Assert.Equal(254f, UnitConversion.EuropeanToMmRaw(38.1f), 3);
            Assert.Equal(30f, UnitConversion.MmToUsaAndUKRaw(254), 3);
            Assert.Equal(254f, UnitConversion.UsaAndUKToMmRaw(30f), 3);
            // For the same 254 mm, UK, US men and US women come out one size apart: 5, 6 and 7.
            Assert.Equal(5f, UnitConversion.MmToUK(254), 3);
            Assert.Equal(6f, UnitConversion.MmToUSAMen(254), 3);
            Assert.Equal(7f, UnitConversion.MmToUSAWomen(254), 3);
        }

        [Fact]
        public void SizeModifierShiftsTheSize()
        {
            // SizeModifierUK is static and shared, so the old value is kept here and restored in
            // finally, even when the assertion fails.
            float modifier = UnitConversion.SizeModifierUK;
            try
            {
                UnitConversion.SizeModifierUK = -24.5f;
                // With -24.5, the same 254 mm gives 5.5 instead of the 5 that the previous test
                // expects with the starting modifier.
                Assert.Equal(5.5f, UnitConversion.MmToUK(254), 3);
            }
            finally
            {
                UnitConversion.SizeModifierUK = modifier;
            }
        }
    }
}
