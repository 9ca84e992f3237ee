using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// A settings file: named values as text, in the form
    /// <code>
    /// &lt;settings&gt;
    ///   &lt;setting name="Language" value="German" /&gt;
    /// &lt;/settings&gt;
    /// </code>
    /// Values are written with the invariant culture through their type converter: numbers as
    /// "0.35", enums by name, <see cref="FsPadding"/> as "left,top,right,bottom". Each read and
    /// save opens the file, so a file shared by several workstations is always current.
    /// </summary>
    internal sealed class ConfigSettingsFile
    {
        #region Constants

        private const string RootElementName = "settings";
        private const string SettingElementName = "setting";
        private const string NameAttributeName = "name";
        private const string ValueAttributeName = "value";

        #endregion

        #region Private Fields

        private static readonly object m_FileLock = new object();
        private readonly string m_FileName;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the store of the file; the file is made on the first save.
        /// </summary>
        /// <param name="fileName">The full path of the file.</param>
        internal ConfigSettingsFile(string fileName)
        {
            m_FileName = fileName;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Reads a setting.
        /// </summary>
        /// <param name="name">The name of the setting.</param>
        /// <param name="defaultValue">The value when the file, the setting or a readable value is
        /// missing.</param>
        internal T Read<T>(string name, T defaultValue)
        {
            string text;

            lock (m_FileLock)
            {
                if (!File.Exists(m_FileName))
                {
                    return defaultValue;
                }

                XElement setting = FindSetting(XDocument.Load(m_FileName), name);

                if (setting == null)
                {
                    return defaultValue;
                }
                text = (string)setting.Attribute(ValueAttributeName);
            }

            if (typeof(T) == typeof(string))
            {
                return (T)(object)text;
            }
            try
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
            }
            catch (Exception)
            {
                // A value written by hand or by another version of the program.
                return defaultValue;
            }
        }

        /// <summary>
        /// Saves a setting; null removes it, so that reading gives the default again.
        /// </summary>
        internal void Save<T>(string name, T value)
        {
            string text = value == null ? null
                : value is string ? (string)(object)value
                : TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);

            lock (m_FileLock)
            {
                XDocument document = File.Exists(m_FileName)
                    ? XDocument.Load(m_FileName)
                    : new XDocument(new XElement(RootElementName));
                XElement setting = FindSetting(document, name);

                if (text == null)
                {
                    if (setting != null)
                    {
                        setting.Remove();
                    }
                }
                else if (setting != null)
                {
                    setting.SetAttributeValue(ValueAttributeName, text);
                }
                else
                {
                    document.Root.Add(new XElement(SettingElementName,
                        new XAttribute(NameAttributeName, name),
                        new XAttribute(ValueAttributeName, text)));
                }

                Directory.CreateDirectory(Path.GetDirectoryName(m_FileName));
                document.Save(m_FileName);
            }
        }

        #endregion

        #region Private Methods

        private static XElement FindSetting(XDocument document, string name)
        {
            return document.Root.Elements(SettingElementName)
                .FirstOrDefault(element => (string)element.Attribute(NameAttributeName) == name);
        }

        #endregion
    }
}
