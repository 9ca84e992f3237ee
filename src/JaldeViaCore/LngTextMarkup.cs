using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JaldeVia
{
    /// <summary>
    /// Keeps WPF elements in the current language of <see cref="LngTextProvider"/>: the menu
    /// headers and button contents written as language markup, and the application's text
    /// provider for XAML bindings.
    /// </summary>
    public static class LngTextMarkup
    {
        #region Private Fields

        private static readonly ConditionalWeakTable<DependencyObject, string> m_Markups = new ConditionalWeakTable<DependencyObject, string>();
        private static XmlDataProvider m_Provider;

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the text of every menu header and content in the element and below it that is
        /// written as language markup (see <see cref="LngTextProvider.TranslateMarkup"/>), now and
        /// after every change of the language.
        /// </summary>
        public static void TranslateHeaders(FrameworkElement root)
        {
            TranslateTree(root);
            LngTextProvider.CurrentLanguageChanged += (sender, e) => TranslateTree(root);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Points the provider at the file of the current language, now and after every change of
        /// the language.
        /// </summary>
        internal static void AttachProvider(XmlDataProvider provider)
        {
            m_Provider = provider;
            UpdateProvider();
            LngTextProvider.CurrentLanguageChanged += (sender, e) => UpdateProvider();
        }

        #endregion

        #region Private Methods

        private static void UpdateProvider()
        {
            m_Provider.Source = new Uri(LngTextProvider.CurrentLanguageFile, UriKind.Absolute);
        }

        private static void TranslateTree(DependencyObject element)
        {
            HeaderedItemsControl headered = element as HeaderedItemsControl;
            ContentControl content = element as ContentControl;
            string text;

            if (headered != null && TryTranslate(headered, headered.Header, out text))
            {
                headered.Header = text;
            }
            else if (content != null && TryTranslate(content, content.Content, out text))
            {
                content.Content = text;
            }
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                DependencyObject childElement = child as DependencyObject;
                if (childElement != null)
                {
                    TranslateTree(childElement);
                }
            }
        }

        /// <summary>
        /// Translates the markup the element was first seen with, so that it translates again
        /// after its text has replaced the markup.
        /// </summary>
        private static bool TryTranslate(DependencyObject element, object value, out string text)
        {
            string markup;

            text = null;
            if (!m_Markups.TryGetValue(element, out markup))
            {
                markup = value as string;
                if (!LngTextProvider.IsMarkup(markup))
                {
                    return false;
                }
                m_Markups.Add(element, markup);
            }
            text = LngTextProvider.TranslateMarkup(markup);
            return true;
        }

        #endregion
    }
}
