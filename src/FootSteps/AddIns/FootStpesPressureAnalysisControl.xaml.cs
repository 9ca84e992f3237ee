/*
 * Provides the WPF panel for tuning a pressure image's gamma and saturation. It hosts the add-in's
 * left and right picture boxes and forwards every slider change to the add-in: gamma through
 * SetGamma and saturation through ApplySaturation. Buttons step the sliders by SmallChange or
 * LargeChange, or set fixed values, and save or restore them through the add-in. A
 * System.Timers.Timer drives a saturation "play" mode. The play buttons set a direction and start
 * the timer, and each tick marshals to the UI thread to step the slider. The tick handler is
 * attached in Loaded and detached in Unloaded and Unload, and Unload also disposes the timer and
 * both hosts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JaldeVia.FsApplicationCore.AddIns;
using JaldeVia.TouchUI;
using Timer = System.Timers.Timer;

namespace JaldeVia.FootSteps.AddIns {
   /// <summary>
   /// Interaction logic for FootStepsPressureAnalysisControl.xaml.
   /// </summary>
   public partial class FootStepsPressureAnalysisControl : IPressureAnalysisControl {

      /// <summary>
      /// Tick period in milliseconds, giving five saturation steps per second while playing.
      /// </summary>
      private const int timerInterval = 200;
      private Timer timer = new Timer();

      private PressureAnalysisAddIn m_AddIn;
      /// <summary>
      /// The saturation play direction: -1 down, 1 up, 0 stopped. It multiplies the step size in
      /// ChangeSaturationValue.
      /// </summary>
      private int directionIndicator = 0;

      #region Ctor

      /// <summary>
      /// Constructs a new instance of the <see cref="FootStepsPressureAnalysisControl"/> class.
      /// </summary>
      /// <param name="addIn">A reference to the add-in object to which this user control instance belongs.</param>
      /// <exception cref="ArgumentNullException">
      /// Thrown if <paramref name="addIn"/> is <see langword="null"/>.
      /// </exception>
      public FootStepsPressureAnalysisControl(PressureAnalysisAddIn addIn) {
         if (addIn == null) {
            throw new ArgumentNullException("addIn");
         }

         m_AddIn = addIn;
         // The named sliders and hosts exist only after InitializeComponent, so the picture boxes
         // are attached after it.
         InitializeComponent();

         // The picture boxes belong to the add-in and are only hosted here.
         leftWinFormsHost.Child = AddIn.PictureBoxLeft;
         rightWinFormsHost.Child = AddIn.PictureBoxRight;
      }

      #endregion

      #region IPressureAnalysisControl Members

      /// <summary>
      /// Setting a slider Value to a different number raises its ValueChanged handler, so these
      /// initial values are also passed on to the add-in.
      /// </summary>
      public void InitValues(float gammaValue, float saturationValue) {
         gammaSlider.Value = gammaValue;
         saturationSlider.Value = saturationValue;
      }

      public PressureAnalysisAddIn AddIn {
         get { return m_AddIn; }
      }

      /// <summary>
      /// The handler is detached before the timer stops, so no later tick reaches the disposed
      /// control. The timer field is left null, which UserControl_Unloaded checks for.
      /// </summary>
      public void Unload() {
         timer.Elapsed -= timer_Elapsed;
         timer.Stop();
         timer.Dispose();
         timer = null;

         leftWinFormsHost.Dispose();
         leftWinFormsHost = null;

         rightWinFormsHost.Dispose();
         rightWinFormsHost = null;
      }

      #endregion

      #region Event Handling

      #region Slider changed handling

      internal delegate void ChangeSaturationValueDelegate();
      /// <summary>
      /// The timer is stopped during the step so ticks cannot overlap, and it restarts only if the
      /// slider has not reached either end.
      /// </summary>
      internal void ChangeSaturationValue() {
         timer.Stop();

         bool restartTimer = true;
         if (saturationSlider != null) {
            // The step is a quarter of LargeChange in the current direction. With LargeChange 1
            // and direction -1, each tick lowers the value by 0.25.
            saturationSlider.Value += saturationSlider.LargeChange / 4 * directionIndicator;
            // The slider clamps Value to its range, so an overshooting step lands exactly on
            // Minimum or Maximum. This exact comparison then ends playback. For example, 1.9 +
            // 0.25 with Maximum 2 gives 2.
            if (
               saturationSlider.Value == saturationSlider.Minimum ||
               saturationSlider.Value == saturationSlider.Maximum) {
               directionIndicator = 0;
               restartTimer = false;
            }
         }

         if (restartTimer) {
            timer.Start();
         }
      }

      /// <summary>
      /// Gamma is pushed to the add-in on every change, including changes made by the buttons and
      /// by restore.
      /// </summary>
      private void gamaSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
         AddIn.SetGamma((float)gammaSlider.Value);
      }

      private void saturationSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
         if (AddIn != null && saturationSlider != null) {
            AddIn.ApplySaturation((float)saturationSlider.Value);
         }
      }

      #endregion

      #region Button clicked handling

      /// <summary>
      /// Unlike satMinButton_Click, this subtracts LargeChange instead of jumping to Minimum. The
      /// slider clamps the result.
      /// </summary>
      private void gamMinButton_Click(object sender, RoutedEventArgs e) {
         if (gammaSlider != null) {
            gammaSlider.Value -= gammaSlider.LargeChange;
         }
      }

      private void gamDescButton_Click(object sender, RoutedEventArgs e) {
         if (gammaSlider != null) {
            gammaSlider.Value -= gammaSlider.SmallChange;
         }
      }

      /// <summary>
      /// Resets gamma to 1. satStdButton_Click does the same for saturation.
      /// </summary>
      private void gamStdButton_Click(object sender, RoutedEventArgs e) {
         if (gammaSlider != null) {
            gammaSlider.Value = 1;
         }
      }

      private void gamIncButton_Click(object sender, RoutedEventArgs e) {
         if (gammaSlider != null) {
            gammaSlider.Value += gammaSlider.SmallChange;
         }
      }

      private void gamMaxButton_Click(object sender, RoutedEventArgs e) {
         if (gammaSlider != null) {
            gammaSlider.Value += gammaSlider.LargeChange;
         }
      }

      /// <summary>
      /// Saturation has two step sizes: LargeChange on the Dec and Inc buttons and SmallChange on
      /// the small ones.
      /// </summary>
      private void satMinButton_Click(object sender, RoutedEventArgs e) {
         if (saturationSlider != null) {
            saturationSlider.Value = saturationSlider.Minimum;
         }
      }

      private void satDecButton_Click(object sender, RoutedEventArgs e) {
         if (saturationSlider != null) {
            saturationSlider.Value -= saturationSlider.LargeChange;
         }
      }

      private void satStdButton_Click(object sender, RoutedEventArgs e) {
         if (saturationSlider != null) {
            saturationSlider.Value = 1;
         }
      }

      private void satIncButton_Click(object sender, RoutedEventArgs e) {
         if (saturationSlider != null) {
            saturationSlider.Value += saturationSlider.LargeChange;
         }
      }

      private void satMaxButton_Click(object sender, RoutedEventArgs e) {
         if (saturationSlider != null) {
            saturationSlider.Value = saturationSlider.Maximum;
         }
      }

      private void satSmallDecButton_Click(object sender, RoutedEventArgs e) {
         if (saturationSlider != null) {
            saturationSlider.Value -= saturationSlider.SmallChange;
         }
      }

      private void satSmallIncButton_Click(object sender, RoutedEventArgs e) {
         if (saturationSlider != null) {
            saturationSlider.Value += saturationSlider.SmallChange;
         }
      }

      #endregion

      private void UserControl_Loaded(object sender, RoutedEventArgs e) {
         timer.Interval = timerInterval;
         timer.Elapsed += timer_Elapsed;
      }

      /// <summary>
      /// The timer may already be null here if Unload ran first.
      /// </summary>
      private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
         if (timer != null) {
            timer.Elapsed -= timer_Elapsed;
         }
      }

      /// <summary>
      /// Elapsed fires on a thread-pool thread, and the slider may only be touched on its UI
      /// thread. Invoke runs the step there and waits for it.
      /// </summary>
      private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
         this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ChangeSaturationValueDelegate(ChangeSaturationValue));
      }

      /// <summary>
      /// Plays saturation downward until it reaches Minimum.
      /// </summary>
      private void playBackwardsButton_Click(object sender, RoutedEventArgs e) {
         directionIndicator = -1;
         timer.Start();
      }

      private void playForwardButton_Click(object sender, RoutedEventArgs e) {
         directionIndicator = 1;
         timer.Start();
      }

      /// <summary>
      /// Stops playback at the current saturation value.
      /// </summary>
      private void pauseButton_Click(object sender, RoutedEventArgs e) {
         directionIndicator = 0;
         timer.Stop();
      }

      #endregion

      private void satSaveButton_Click(object sender, RoutedEventArgs e) {
         AddIn.SaveSaturation((float)saturationSlider.Value);
      }

      private void satRestoreButton_Click(object sender, RoutedEventArgs e) {
         // Assigning the loaded value raises ValueChanged, which applies it through
         // ApplySaturation.
         saturationSlider.Value = AddIn.LoadSaturation();
      }

      private void gamSaveButton_Click(object sender, RoutedEventArgs e) {
         AddIn.SaveGamma((float)gammaSlider.Value);
      }

      private void gamRestoreButton_Click(object sender, RoutedEventArgs e) {
         // As with saturation, restoring sets the slider, and gamma reaches the add-in through
         // SetGamma.
         gammaSlider.Value = AddIn.LoadGamma();
      }
   }
}
