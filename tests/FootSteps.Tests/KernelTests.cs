/*
 * Runs FootStepsCoreApplication against TestUserInterface. It checks that settings survive a
 * restart, that expert mode unlocks only with the stored password, and that quitting asks first
 * and saves the window only when confirmed. Each kernel comes from StartKernel, which loads all
 * settings right after construction, so any setting a test needs must be saved before that call.
 * Both settings directories point into a temporary folder for each instance, which Dispose
 * removes.
 */
using System;
using System.IO;
using JaldeVia.FootSteps;
using JaldeVia.FsApplicationCore;
using Xunit;

namespace FootSteps.Tests
{
    /// <summary>
    /// The kernel as MainWindow makes and uses it, with <see cref="TestUserInterface"/> for the
    /// window. Each test has its own settings folders in the temporary folder.
    /// </summary>
    [Collection("Global")]
    public class KernelTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "KernelTests_" + Guid.NewGuid().ToString("N"));
        private readonly TestUserInterface m_UserInterface = new TestUserInterface();

        public KernelTests()
        {
            Global.LocalSettingsDirectory = Path.Combine(m_Folder, "Local");
            Global.DatabaseDirectory = Path.Combine(m_Folder, "Data");
        }

        public void Dispose()
        {
            if (Directory.Exists(m_Folder))
            {
                Directory.Delete(m_Folder, true);
            }
        }

        private FootStepsCoreApplication StartKernel()
        {
            // The shared m_UserInterface records calls and answers message boxes for every kernel
            // that a test creates.
            FootStepsCoreApplication kernel = new FootStepsCoreApplication(m_UserInterface);
            kernel.LoadAllSettings();
            return kernel;
        }

        [Fact]
        public void ToggledResultAndSizeSettingsPersist()
        {
            FootStepsCoreApplication kernel = StartKernel();
            // Negating the loaded values guarantees a change, whatever the defaults are.
            bool shoeType = !kernel.ShowResultShoeType;
            bool sizeUK = !kernel.ShowShoeSizeUK;
            float sizeModifierUK = UnitConversion.SizeModifierUK;

            kernel.ShowResultShoeType = shoeType;
            kernel.ShowShoeSizeUK = sizeUK;
            // As the settings dialog's Save does with a typed size modifier.
            UnitConversion.SizeModifierUK = -24.5f;
            // Writes the two toggles and the UK size modifier to the global settings file.
            kernel.SaveGlobalConfigSettings();
            // As in a new process, which starts with the built-in values.
            Global.ShowResultShoeType = !shoeType;
            Global.ShowShoeSizeUK = !sizeUK;
            UnitConversion.SizeModifierUK = sizeModifierUK;

            try
            {
                FootStepsCoreApplication restarted = StartKernel();
                Assert.Equal(shoeType, restarted.ShowResultShoeType);
                Assert.Equal(sizeUK, restarted.ShowShoeSizeUK);
                Assert.Equal(-24.5f, UnitConversion.SizeModifierUK);
            }
            finally
            {
                UnitConversion.SizeModifierUK = sizeModifierUK;
            }
        }

        [Fact]
        public void ExpertModeUnlocksWithTheRightPasswordOnly()
        {
            // Saved before StartKernel because LoadAllSettings reads the password when the kernel
            // starts.
            Global.SaveGlobalConfigSetting("ExpertModePassword", "heel-toe");
            FootStepsCoreApplication kernel = StartKernel();

            Assert.False(kernel.UnlockExpertMode(true, "toe-heel"));
            Assert.False(kernel.UnlockExpertMode(true, string.Empty));
            Assert.False(kernel.CanSwitchToExpertMode);

            Assert.True(kernel.UnlockExpertMode(true, "heel-toe"));
            Assert.True(kernel.CanSwitchToExpertMode);
            // No password is built in: the vendor e-mail stays locked while its setting is not set.
            Assert.False(kernel.CheckVendorEMailPermission("VENDOR_EMAIL_PASSWORD"));
        }

        [Theory]
        [InlineData(DlgResult.No, false)]
        [InlineData(DlgResult.Yes, true)]
        public void QuitAsksAndGoesOnWhenDeclined(DlgResult answer, bool quits)
        {
            FootStepsCoreApplication kernel = StartKernel();
            m_UserInterface.MessageBoxAnswer = answer;

            Assert.Equal(quits, kernel.QuitApplication(false));

            Assert.Equal(quits, m_UserInterface.Calls.Contains("CloseUserInterface"));
            // 800 is the width that TestUserInterface.GetWindowPos reports. It is saved only when
            // the quit goes ahead; otherwise the read returns the default 0.
            Assert.Equal(quits ? 800 : 0, Global.ReadLocalConfigSetting("WindowWidth", 0));
        }
    }
}
