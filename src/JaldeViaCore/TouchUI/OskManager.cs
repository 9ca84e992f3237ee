using System;
using System.Diagnostics;
using System.Linq;

namespace JaldeVia.TouchUI
{
    /// <summary>
    /// Shows and hides Windows' on-screen keyboard (osk.exe) for the touch UI controls, as the
    /// touch UI mode decides.
    /// </summary>
    public static class OskManager
    {
        #region Private Fields

        private const string OskProcessName = "osk";
        private static TouchUiMode m_TouchUIMode = TouchUiMode.TouchUiOff;
        private static Process m_OskProcess;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the touch UI mode, made from the program's settings.
        /// </summary>
        internal static TouchUiMode TouchUIMode
        {
            get { return m_TouchUIMode; }
            set { m_TouchUIMode = value; }
        }

        /// <summary>
        /// Gets whether the touch UI is on in the current mode.
        /// </summary>
        public static bool IsTouchUIEnabled
        {
            get { return m_TouchUIMode.IsTouchUIEnabled(); }
        }

        /// <summary>
        /// Gets whether the keyboard was started here and still runs.
        /// </summary>
        public static bool IsOskStarted
        {
            get { return m_OskProcess != null && !m_OskProcess.HasExited; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the keyboard when the mode wants this keyboard; in automatic mode on Windows 8 or
        /// later the system keyboard opens by itself.
        /// </summary>
        public static void ShowOsk()
        {
            if (m_TouchUIMode.IsOskEnabled())
            {
                StartOsk();
            }
        }

        /// <summary>
        /// Hides the keyboard that ShowOsk started.
        /// </summary>
        public static void HideOsk()
        {
            if (m_TouchUIMode.IsOskEnabled())
            {
                StopOsk();
            }
        }

        /// <summary>
        /// Finds a running on-screen keyboard, or null when none runs.
        /// </summary>
        public static Process FindOskProcess()
        {
            return Process.GetProcessesByName(OskProcessName).FirstOrDefault();
        }

        /// <summary>
        /// Starts the on-screen keyboard unless one runs already.
        /// </summary>
        public static void StartOsk()
        {
            if (IsOskStarted || FindOskProcess() != null)
            {
                return;
            }

            try
            {
                m_OskProcess = Process.Start(new ProcessStartInfo(OskProcessName + ".exe") { UseShellExecute = true });
            }
            catch (Exception)
            {
                m_OskProcess = null;
            }
        }

        /// <summary>
        /// Stops the keyboard that was started here.
        /// </summary>
        public static void StopOsk()
        {
            if (IsOskStarted)
            {
                m_OskProcess.Kill();
            }
            m_OskProcess = null;
        }

        #endregion
    }
}
