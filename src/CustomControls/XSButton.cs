using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CustomControls
{
    /// <summary>
    /// The program's button: a Button (Click, IsDefault, IsCancel) that also toggles like a
    /// toggle button (IsChecked, Checked, Unchecked), with a glow colour and an icon.
    /// </summary>
    public class XSButton : Button
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="IsChecked"/> property.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked", typeof(bool?), typeof(XSButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsCheckedChanged));

        /// <summary>
        /// Identifies the <see cref="GlowColor"/> property.
        /// </summary>
        public static readonly DependencyProperty GlowColorProperty = DependencyProperty.Register(
            "GlowColor", typeof(Brush), typeof(XSButton), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Icon"/> property.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            "Icon", typeof(object), typeof(XSButton), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Checked"/> event.
        /// </summary>
        public static readonly RoutedEvent CheckedEvent = EventManager.RegisterRoutedEvent(
            "Checked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(XSButton));

        /// <summary>
        /// Identifies the <see cref="Unchecked"/> event.
        /// </summary>
        public static readonly RoutedEvent UncheckedEvent = EventManager.RegisterRoutedEvent(
            "Unchecked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(XSButton));

        #endregion

        #region Properties and Events

        /// <summary>
        /// Gets or sets whether the button is checked; a change raises Checked or Unchecked.
        /// </summary>
        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush of the button's glow.
        /// </summary>
        public Brush GlowColor
        {
            get { return (Brush)GetValue(GlowColorProperty); }
            set { SetValue(GlowColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the icon shown beside the content.
        /// </summary>
        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Raised when <see cref="IsChecked"/> becomes true.
        /// </summary>
        public event RoutedEventHandler Checked
        {
            add { AddHandler(CheckedEvent, value); }
            remove { RemoveHandler(CheckedEvent, value); }
        }

        /// <summary>
        /// Raised when <see cref="IsChecked"/> becomes false or null.
        /// </summary>
        public event RoutedEventHandler Unchecked
        {
            add { AddHandler(UncheckedEvent, value); }
            remove { RemoveHandler(UncheckedEvent, value); }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// A click toggles IsChecked before the Click event is raised.
        /// </summary>
        protected override void OnClick()
        {
            this.IsChecked = this.IsChecked != true;
            base.OnClick();
        }

        #endregion

        #region Private Methods

        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XSButton button = (XSButton)d;
            button.RaiseEvent(new RoutedEventArgs((bool?)e.NewValue == true ? CheckedEvent : UncheckedEvent, button));
        }

        #endregion
    }
}
