using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Xml.Linq;
using JaldeVia.FsApplicationCore;

namespace JaldeVia
{
    /// <summary>
    /// The texts of the program in the user's language. Each language is a file
    /// <c>Languages/&lt;Language&gt;.xml</c> in the program directory, named after the language:
    /// <code>
    /// &lt;Language&gt;
    ///   &lt;Text Key="MessageNoCustomer"&gt;No customer is selected.&lt;/Text&gt;
    /// &lt;/Language&gt;
    /// </code>
    /// A text missing in the current language comes from English, and a key missing there too is
    /// its own text. The customizable texts can be replaced by the store; the replacements are
    /// kept in the global settings under the text's name, for every language.
    /// </summary>
    public static class LngTextProvider
    {
        #region Constants

        private const string LanguagesDirectoryName = "Languages";
        private const string FallbackLanguage = "English";
        private const string TextElementName = "Text";
        private const string KeyAttributeName = "Key";
        private const string ResourceStart = "[res]";
        private const string ResourceEnd = "[/res]";
        private const string ResourcePrefix = "Resource_";
        private const string EnglishStart = "[lang]en-US[/lang]";

        private static readonly string[] m_CustomizableTextNames =
        {
            "TextCushion", "TextSupport", "TextControl",
            "TextShoeCushion", "TextShoeSupport", "TextShoeControl",
            "TextPronationTypeNeutral", "TextPronationTypeSupination", "TextPronationTypeOverPronation",
            "TextPronationTypeLightSupination", "TextPronationTypeModerateSupination", "TextPronationTypeStrongSupination",
            "TextPronationTypeLightOverpronation", "TextPronationTypeModerateOverpronation", "TextPronationTypeStrongOverpronation",
            "TextTendencySupination", "TextTendencySupinationNeutral", "TextTendencyNeutral",
            "TextTendencyNeutralOverpronation", "TextTendencyMediumOverpronation", "TextTendencyStrongOverpronation",
            "TextTendencyOverpronation"
        };

        #endregion

        #region Private Fields

        private static readonly Dictionary<string, Dictionary<string, string>> m_Texts =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, string> m_Files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static string m_CurrentLanguage;

        #endregion

        #region Events

        /// <summary>
        /// Raised when the current language changes.
        /// </summary>
        internal static event EventHandler CurrentLanguageChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the current language, by name (case is ignored when it is set); null until
        /// one is set.
        /// </summary>
        public static string CurrentLanguage
        {
            get { return m_CurrentLanguage; }
            set
            {
                string language = m_Texts.Keys.FirstOrDefault(name => String.Equals(name, value, StringComparison.OrdinalIgnoreCase)) ?? value;

                if (language != m_CurrentLanguage)
                {
                    m_CurrentLanguage = language;
                    EventHandler handler = CurrentLanguageChanged;
                    if (handler != null)
                    {
                        handler(null, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the file of the current language, or of English while the current language has
        /// none.
        /// </summary>
        internal static string CurrentLanguageFile
        {
            get
            {
                string file;

                if (m_CurrentLanguage != null && m_Files.TryGetValue(m_CurrentLanguage, out file))
                {
                    return file;
                }
                return m_Files[FallbackLanguage];
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads the languages of the program directory and, when a provider is given, points it
        /// at the file of the current language from now on, for the XAML bindings.
        /// </summary>
        /// <param name="baseDirectory">The program directory, which holds Languages.</param>
        /// <param name="provider">The application's text provider, or null.</param>
        public static void Initialize(string baseDirectory, XmlDataProvider provider)
        {
            Initialize(baseDirectory);
            if (provider != null)
            {
                LngTextMarkup.AttachProvider(provider);
            }
        }

        /// <summary>
        /// Loads the languages of <c>Languages</c> in the directory.
        /// </summary>
        internal static void Initialize(string baseDirectory)
        {
            m_Texts.Clear();
            m_Files.Clear();

            foreach (string file in Directory.GetFiles(Path.Combine(baseDirectory, LanguagesDirectoryName), "*.xml"))
            {
                Dictionary<string, string> texts = new Dictionary<string, string>();

                foreach (XElement text in XDocument.Load(file).Root.Elements(TextElementName))
                {
                    texts[(string)text.Attribute(KeyAttributeName)] = text.Value;
                }
                m_Texts[Path.GetFileNameWithoutExtension(file)] = texts;
                m_Files[Path.GetFileNameWithoutExtension(file)] = file;
            }
        }

        /// <summary>
        /// Gets the names of the languages, in alphabetical order.
        /// </summary>
        public static IEnumerable<string> GetLanguages()
        {
            return m_Texts.Keys.OrderBy(name => name, StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// Gets whether there is a language of the name (case is ignored).
        /// </summary>
        public static bool Contains(string language)
        {
            return m_Texts.ContainsKey(language);
        }

        /// <summary>
        /// Gets the text of the key: the store's replacement of a customizable text, else the
        /// text of the current language, else the English one, else the key itself.
        /// </summary>
        public static string GetText(string key)
        {
            if (m_CustomizableTextNames.Contains(key))
            {
                string customText = Global.ReadGlobalConfigSetting<string>(key, null);

                if (customText != null)
                {
                    return customText;
                }
            }

            string text;

            if (TryGetText(m_CurrentLanguage, key, out text) || TryGetText(FallbackLanguage, key, out text))
            {
                return text;
            }
            return key;
        }

        /// <summary>
        /// Gets the names of the texts the store can replace in the program settings.
        /// </summary>
        public static IEnumerable<string> GetCustomizableTextNames()
        {
            return m_CustomizableTextNames;
        }

        /// <summary>
        /// Replaces a customizable text in every language, in the global settings; a text equal to
        /// the current language's own text is no replacement.
        /// </summary>
        /// <param name="name">The name of the text.</param>
        /// <param name="value">The new text, or null for the text of the language again.</param>
        public static void SetCustomizableText(string name, string value)
        {
            string text;

            if ((TryGetText(m_CurrentLanguage, name, out text) || TryGetText(FallbackLanguage, name, out text)) && text == value)
            {
                value = null;
            }
            Global.SaveGlobalConfigSetting(name, value);
        }

        /// <summary>
        /// Gets the text of a language markup as the main window's XAML writes it,
        /// <c>[lang]de-DE[/lang][res]Resource_KEY[/res][lang]en-US[/lang]English text[lang]/en-US[/lang]</c>:
        /// the current language's text of KEY, else the English text of the markup, else
        /// <see cref="GetText"/> of KEY. Text without the markup stays as it is.
        /// </summary>
        public static string TranslateMarkup(string markup)
        {
            if (!IsMarkup(markup))
            {
                return markup;
            }

            int keyStart = markup.IndexOf(ResourceStart, StringComparison.Ordinal) + ResourceStart.Length;
            string key = markup.Substring(keyStart, markup.IndexOf(ResourceEnd, keyStart, StringComparison.Ordinal) - keyStart);
            string text;

            if (key.StartsWith(ResourcePrefix, StringComparison.Ordinal))
            {
                key = key.Substring(ResourcePrefix.Length);
            }
            if (TryGetText(m_CurrentLanguage, key, out text))
            {
                return text;
            }

            // The English text runs to the next tag, or to the end where the closing tag is left
            // out.
            int englishStart = markup.IndexOf(EnglishStart, StringComparison.Ordinal);
            string english = String.Empty;

            if (englishStart >= 0)
            {
                english = markup.Substring(englishStart + EnglishStart.Length);
                int englishEnd = english.IndexOf('[');
                if (englishEnd >= 0)
                {
                    english = english.Substring(0, englishEnd);
                }
            }
            return english.Length > 0 ? english : GetText(key);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Gets whether the text is a language markup with a text key.
        /// </summary>
        internal static bool IsMarkup(string text)
        {
            int start = text == null ? -1 : text.IndexOf(ResourceStart, StringComparison.Ordinal);

            return start >= 0 && text.IndexOf(ResourceEnd, start, StringComparison.Ordinal) > start;
        }

        #endregion

        #region Private Methods

        private static bool TryGetText(string language, string key, out string text)
        {
            Dictionary<string, string> texts;

            text = null;
            return language != null && m_Texts.TryGetValue(language, out texts) && texts.TryGetValue(key, out text);
        }

        #endregion
    }
}
