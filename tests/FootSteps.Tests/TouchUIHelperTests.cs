/*
 * Checks how two boolean settings map to a touch UI mode, which modes turn on the on-screen
 * keyboard, and how plain integers read as modes.
 */
using JaldeVia.TouchUI;
using Xunit;

namespace FootSteps.Tests
{
    /// <summary>
    /// The touch UI mode made from the settings, and whether it shows the on-screen keyboard.
    /// </summary>
    public class TouchUIHelperTests
    {
        [Fact]
        public void ModeComesFromTheTwoSettings()
        {
            // With the first setting false the mode is off, even when the second setting is true.
            Assert.Equal(TouchUiMode.TouchUiOff, TouchUIHelper.GetTouchUiMode(false, true));
            Assert.Equal(TouchUiMode.TouchUiOnOskAutomatic, TouchUIHelper.GetTouchUiMode(true, false));
            Assert.Equal(TouchUiMode.TouchUiOnOskOn, TouchUIHelper.GetTouchUiMode(true, true));
        }

        [Fact]
        public void KeyboardIsOnPerMode()
        {
            Assert.False(TouchUiMode.TouchUiOff.IsOskEnabled());
            Assert.True(TouchUiMode.TouchUiOnOskOn.IsOskEnabled());
            // The automatic mode shows the keyboard only below Windows 8, so the expected value
            // follows the running system.
            Assert.Equal(!TouchUIHelper.IsWindows8orHigher, TouchUiMode.TouchUiOnOskAutomatic.IsOskEnabled());
        }

        [Fact]
        public void IntOutsideTheEnumCountsAsOff()
        {
            Assert.True(TouchUIHelper.IsTouchUIEnabled(1));
            Assert.True(TouchUIHelper.IsTouchUIEnabled(2));
            Assert.False(TouchUIHelper.IsTouchUIEnabled(0));
            // Like 0, the value 7 reads as off, and cast to a mode it leaves the keyboard off too.
            Assert.False(TouchUIHelper.IsTouchUIEnabled(7));
            Assert.False(((TouchUiMode)7).IsOskEnabled());
        }
    }
}
