using System;
using System.Windows;
using System.Windows.Controls;

namespace lib
{
    /// <summary>
    /// Fills combo boxes with items that carry a value beside their text.
    /// </summary>
    public static class WpfComboBoxHelpers
    {
        #region Constants

        private const string ComboBoxStyleKey = "JaldeViaComboBoxStyle";

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds an item showing the value's text.
        /// </summary>
        public static void AddComboBoxItem<T>(ComboBox comboBox, T value)
        {
            AddComboBoxItem(comboBox, Convert.ToString(value), value);
        }

        /// <summary>
        /// Adds an item showing the text and carrying the value.
        /// </summary>
        public static void AddComboBoxItem<T>(ComboBox comboBox, string text, T value)
        {
            comboBox.Items.Add(new ComboBoxItem { Content = text, Tag = value });
        }

        /// <summary>
        /// Gets the index of the first item carrying the value; -1 when none does.
        /// </summary>
        public static int GetComboBoxItemIndex<T>(ComboBox comboBox, T value)
        {
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                ComboBoxItem item = comboBox.Items[i] as ComboBoxItem;

                if (item != null && Object.Equals(item.Tag, value))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets the value of the item at the index; the type's default for an index without an
        /// item, such as -1 for no selection.
        /// </summary>
        public static T GetComboBoxItemValue<T>(ComboBox comboBox, int index)
        {
            if (index < 0 || index >= comboBox.Items.Count)
            {
                return default(T);
            }

            ComboBoxItem item = comboBox.Items[index] as ComboBoxItem;

            return item != null && item.Tag is T ? (T)item.Tag : default(T);
        }

        /// <summary>
        /// Gives the combo box the program's combo box style.
        /// </summary>
        public static void SetComboBoxStyle(ComboBox comboBox)
        {
            comboBox.Style = (Style)comboBox.FindResource(ComboBoxStyleKey);
        }

        #endregion
    }
}
