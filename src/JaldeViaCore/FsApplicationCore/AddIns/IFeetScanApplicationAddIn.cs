using System.Collections.Generic;
using System.Windows;

using JaldeVia.FsApplicationCore.Objects;

namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// An add-in: one tab of the main window with its view. The kernel makes every add-in class
    /// of the program through its (<see cref="IFeetScanApplicationAddInHost"/>) constructor.
    /// </summary>
    public interface IFeetScanApplicationAddIn
    {
        /// <summary>
        /// Gets or sets whether an optional add-in is shown.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Gets the add-in's id, which also orders the tabs.
        /// </summary>
        int GetSortIdentifier();

        /// <summary>
        /// Gets the add-in's name: a valid WPF element name, also the name of its settings.
        /// </summary>
        string GetName();

        /// <summary>
        /// Gets the name of the tab in the current language.
        /// </summary>
        string GetDisplayName();

        /// <summary>
        /// Gets whether the add-in has a tab in the mode.
        /// </summary>
        bool IsActive(ApplicationMode mode);

        /// <summary>
        /// Gets whether the user can hide the add-in.
        /// </summary>
        bool IsOptional();

        /// <summary>
        /// Gets the add-in's view.
        /// </summary>
        FrameworkElement GetUserControl();

        /// <summary>
        /// Shows the current settings in the view.
        /// </summary>
        void UpdateUI();

        /// <summary>
        /// Called when another add-in becomes the active one.
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Gets the add-in's menu actions, shown while it is the active add-in.
        /// </summary>
        IEnumerable<MenuAction> GetMenuActions();

        /// <summary>
        /// Hands the current customer to the add-in.
        /// </summary>
        void SetCustomer(Customer customer);

        /// <summary>
        /// Gets the customer the add-in shows.
        /// </summary>
        Customer GetCustomer();

        /// <summary>
        /// Gets whether the customer (may be null) has what the add-in needs; otherwise
        /// <paramref name="message"/> tells what is missing.
        /// </summary>
        bool ValidateRequiredData(Customer customer, out string message);
    }
}
