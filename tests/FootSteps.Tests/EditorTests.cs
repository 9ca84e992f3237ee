/*
 * Tests the view-free workers behind the graphical editor, last fitting and pressure analysis
 * tabs: listing a shape folder's images, reading a lasts folder into categories and lasts, marking
 * a scan for pressure analysis, and mapping a pressure value to a colour. CreateFiles builds each
 * folder layout under the test's own folder.
 */
using System;
using System.IO;
using System.Linq;
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.AddIns;
using JaldeVia.FsApplicationCore.Data;
using JaldeVia.FsApplicationCore.Objects;
using Xunit;

namespace FootSteps.Tests
{
    /// <summary>
    /// The graphical editor, last fitting and pressure analysis tabs. Their views draw with
    /// Windows Forms, so the tests call the view-free workers of the add-in bases that the tabs
    /// run. Each test has its own folders in the temporary folder.
    /// </summary>
    [Collection("Global")]
    public class EditorTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "EditorTests_" + Guid.NewGuid().ToString("N"));

        public EditorTests()
        {
            Global.LocalSettingsDirectory = Path.Combine(m_Folder, "Local");
            Global.DatabaseDirectory = Path.Combine(m_Folder, "Data");
            Global.CustomerScansDirectory = Path.Combine(m_Folder, "Data", "Scans");
            Global.DatabaseVersion = Global.MaxDatabaseVersion;
            Database.EnsureDefaultDatabase();
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// Writes each file with its own name as content and returns the folder; a directory given
        /// with '/' also gets its parent folders.
        /// </summary>
        private string CreateFiles(string directory, params string[] names)
        {
            string path = Path.Combine(m_Folder, directory);
            Directory.CreateDirectory(path);
            foreach (string name in names)
            {
                File.WriteAllText(Path.Combine(path, name), name);
            }
            return path;
        }

        [Fact]
        public void ShapePaletteShowsTheImagesOfItsFolder()
        {
            string pads = CreateFiles("Shapes/Pads", "Toe.png", "heel.jpg", "notes.txt");
            CreateFiles("Shapes/Pads/Old", "Old.png");

            // The text file and the image in the subfolder are left out, and heel comes before
            // Toe, so the sort ignores case.
            Assert.Equal(new[] { "heel.jpg", "Toe.png" }, GraphicalEditorAddIn.GetPaletteFiles(pads).Select(Path.GetFileName));
        }

        [Fact]
        public void LastsFolderIsReadIntoCategoriesWithTheirLasts()
        {
            CreateFiles("Lasts/Sport", "Trail_F_275.png", "Road_Runner_E_260.png", "readme.txt");
            CreateFiles("Lasts/Classic", "Oxford.png");

            // Each subfolder becomes a category and each image in it a last; a missing folder
            // gives an empty palette.
            var palette = LastFittingAddIn.ReadLastsPalette(Path.Combine(m_Folder, "Lasts")).Cast<LastPaletteCategoryItem>().ToList();

            Assert.Equal(new[] { "Classic", "Sport" }, palette.Select(category => category.ToString()));
            var runner = (LastPaletteImageItem)palette[1].Children[0];
            // The last two underscore parts of a file name are the width and the Mondopoint size,
            // shown in brackets; the rest is the name, with its underscores kept. Road_Runner
            // sorts before Trail.
            Assert.Equal(new[] { "Road_Runner (E, 260)", "Trail (F, 275)" }, palette[1].Children.Select(last => last.ToString()));
            Assert.Equal(new[] { "Sport", "E", "260" }, new[] { runner.Category, runner.LastWidth, runner.SizeMondopoint });
            // Reading the palette does not load the images.
            Assert.False(runner.ImagesLoaded);
            var oxford = (LastPaletteImageItem)palette[0].Children.Single();
            // A name without underscores has an empty width and size.
            Assert.Equal(new[] { "Oxford", string.Empty, string.Empty }, new[] { oxford.ToString(), oxford.LastWidth, oxford.SizeMondopoint });
            Assert.Empty(LastFittingAddIn.ReadLastsPalette(Path.Combine(m_Folder, "None")));
        }

        [Fact]
        public void PressureAnalysisIsKeptWithItsSaturationAndGamma()
        {
            Customer customer = new Customer { FirstName = "Anna", LastName = "Miller" };
            customer.SaveCustomer();
            PressureAnalysisAddIn.MarkPressureAnalysis(customer);
            // With no scan images, the mark is not set.
            Assert.False(customer.CurrentScanData.HasPressureAnalysis);

            customer.CurrentScanData = new ScanData { LeftFootImageFileName = "left.png", RightFootImageFileName = "right.png" };
            // With both foot images present, the mark is set; SaveScanData below stores it with
            // the saturation and gamma.
            PressureAnalysisAddIn.MarkPressureAnalysis(customer);
            // As the view's Save buttons keep them (SaveSaturation, SaveGamma).
            customer.CurrentScanData.Saturation = 1.75f;
            customer.CurrentScanData.Gamma = 0.5f;
            customer.SaveScanData();

            ScanData kept = Customer.Load(customer.CustomerID).CurrentScanData;
            Assert.True(kept.HasPressureAnalysis);
            Assert.Equal(1.75f, kept.Saturation);
            Assert.Equal(0.5f, kept.Gamma);
        }

        [Fact]
        public void PressureMapRunsFromBlueToRed()
        {
            // Colours are ARGB integers: 0 gives pure blue, 0.5 pure green, and 1.2, above the
            // range, pure red.
            Assert.Equal(unchecked((int)0xFF0000FF), PressureAnalysisAddIn.GetPressureColor(0f));
            Assert.Equal(unchecked((int)0xFF00FF00), PressureAnalysisAddIn.GetPressureColor(0.5f));
            Assert.Equal(unchecked((int)0xFFFF0000), PressureAnalysisAddIn.GetPressureColor(1.2f));
        }
    }
}
