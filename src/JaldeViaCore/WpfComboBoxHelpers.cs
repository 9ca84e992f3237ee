using System.Windows.Controls;

namespace JaldeVia
{
    /// <summary>
    /// <see cref="lib.WpfComboBoxHelpers"/>, for code in the JaldeVia namespaces that has no
    /// <c>using lib</c>.
    /// </summary>
    public static class WpfComboBoxHelpers
    {
        #region Public Methods

        /// <inheritdoc cref="lib.WpfComboBoxHelpers.AddComboBoxItem{T}(ComboBox, T)"/>
        public static void AddComboBoxItem<T>(ComboBox comboBox, T value)
        {
            lib.WpfComboBoxHelpers.AddComboBoxItem(comboBox, value);
        }

        /// <inheritdoc cref="lib.WpfComboBoxHelpers.AddComboBoxItem{T}(ComboBox, string, T)"/>
        public static void AddComboBoxItem<T>(ComboBox comboBox, string text, T value)
        {
            lib.WpfComboBoxHelpers.AddComboBoxItem(comboBox, text, value);
        }

        /// <inheritdoc cref="lib.WpfComboBoxHelpers.GetComboBoxItemIndex{T}(ComboBox, T)"/>
        public static int GetComboBoxItemIndex<T>(ComboBox comboBox, T value)
        {
            return lib.WpfComboBoxHelpers.GetComboBoxItemIndex(comboBox, value);
        }

        /// <inheritdoc cref="lib.WpfComboBoxHelpers.GetComboBoxItemValue{T}(ComboBox, int)"/>
        public static T GetComboBoxItemValue<T>(ComboBox comboBox, int index)
        {
            return lib.WpfComboBoxHelpers.GetComboBoxItemValue<T>(comboBox, index);
        }

        /// <inheritdoc cref="lib.WpfComboBoxHelpers.SetComboBoxStyle(ComboBox)"/>
        public static void SetComboBoxStyle(ComboBox comboBox)
        {
            lib.WpfComboBoxHelpers.SetComboBoxStyle(comboBox);
        }

        #endregion
    }
}
