using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace JaldeVia.FootSteps.Windows
{
    /// <summary>
    /// Interaktionslogik für WaitDialog.xaml
    /// </summary>
    public partial class WaitDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Gibt den aktuellen Status des Fortschritts
        /// </summary>
        public enum ProgressType
        {
            /// <summary>
            /// Unbekannter Fortschritt (Zeigt einen Text an)
            /// </summary>
            Unknown = 0,
            /// <summary>
            /// Progress Bar (Zeigt einen Indikator an)
            /// </summary>
            Percentage = 1
        }
        int _Progress;
        string _ProgressText;
        ProgressType _ProgressMode;

        /// <summary>
        /// Tritt auf, wenn sich ein Eigenschaftswert ändert
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// initialisiert ein neues <see cref="WaitDialog"/> Dialog.
        /// </summary>
        public WaitDialog() : this(null) { }

        /// <summary>
        /// initialisiert ein neues <see cref="WaitDialog"/> Dialog.
        /// </summary>
        /// <param name="owner">Der Besitzer.</param>
        public WaitDialog(Window owner)
        {
            InitializeComponent();
            this.SetOwnerOrMainWindow(owner, true);
            // The XAML bindings resolve against this instance, so its properties drive the labels
            // and the bar.
            this.DataContext = this;
            // The field already defaults to Unknown, so this raises no change event; the bindings
            // read the initial values when DataContext is set.
            this.ProgressMode = ProgressType.Unknown;
        }

        /// <summary>
        /// Aktualisiert den Wartedialog
        /// </summary>
        /// <param name="progress">Gibt an, wie weit der Vorgang ist</param>
        public void UpdateProgress(int progress)
        {
            // The caption is the number followed by a percent sign, e.g. 42 gives "42%". This does
            // not switch ProgressMode, so the bar stays indeterminate unless the mode is
            // Percentage.
            SetProgress(progress, string.Format("{0}%", progress));
        }

        /// <summary>
        /// Aktualisiert den Wartedialog
        /// </summary>
        /// <param name="progress">Gibt an, wie weit der Vorgang ist</param>
        /// <param name="progressText">Der Fortschrittstext</param>
        public void SetProgress(int progress, string progressText)
        {
            this.Progress = progress;
            this.ProgressText = progressText;
        }

        /// <summary>
        /// Ruft den Fortschrittstext ab oder legt diesen fest
        /// </summary>
        public string ProgressText
        {
            get
            {
                return _ProgressText;
            }
            set
            {
                if (_ProgressText != value)
                {
                    _ProgressText = value;
                    this.OnPropertyChanged("ProgressText");
                }
            }
        }

        /// <summary>
        /// Ruft den Fortschritt ab oder legt diesen fest
        /// </summary>
        public int Progress
        {
            get
            {
                return _Progress;
            }
            set
            {
                if (_Progress != value)
                {
                    _Progress = value;
                    this.OnPropertyChanged("Progress");
                    // IsProgressIndeterminate depends on Progress, so the bar must be told to
                    // re-read it.
                    this.OnPropertyChanged("IsProgressIndeterminate");
                }
            }
        }

        /// <summary>
        /// Ruft den Fortschrittsstatus ab oder legt diesen fest
        /// </summary>
        /// <value>The state of the progress.</value>
        public ProgressType ProgressMode
        {
            get
            {
                return _ProgressMode;
            }
            set
            {
                if (_ProgressMode != value)
                {
                    _ProgressMode = value;
                    // All three derived properties depend on the mode, so each must be raised
                    // here.
                    this.OnPropertyChanged("WaitTextVisibility");
                    this.OnPropertyChanged("ProgressVisibility");
                    this.OnPropertyChanged("IsProgressIndeterminate");
                }
            }
        }

        /// <summary>
        /// Ruft den Wert ab, der anzeigt, ob der Fortschritt unbekannt ist
        /// </summary>
        public bool IsProgressIndeterminate
        {
            get
            {
                // Values outside 0 to 100 are not clamped; they switch the bar to indeterminate,
                // e.g. -1 or 150.
                return _ProgressMode == ProgressType.Unknown || Progress < 0 || Progress > 100;
            }
        }

        /// <summary>
        /// Ruft die Sichtbarkeit ab
        /// </summary>
        public Visibility WaitTextVisibility
        {
            get
            {
                // This and ProgressVisibility are opposites only while the enum has exactly two
                // members.
                if (_ProgressMode != ProgressType.Unknown)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        /// <summary>
        /// Ruft die Sichtbarkeit ab
        /// </summary>
        public Visibility ProgressVisibility
        {
            get
            {
                if (_ProgressMode == ProgressType.Percentage)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
