using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// Makes the WPF menu items of menu actions.
    /// </summary>
    public static class MenuActionHelper
    {
        #region Public Methods

        /// <summary>
        /// Makes one menu item per menu action, in the same order; a click on an item runs its
        /// action.
        /// </summary>
        public static IEnumerable<MenuItem> BuildMenuItemsFromMenuActions(IEnumerable<MenuAction> menuActions)
        {
            List<MenuItem> menuItems = new List<MenuItem>();
            foreach (MenuAction action in menuActions)
            {
                MenuItem menuItem = new MenuItem();
                // A menu header string marks its access key with an underscore, so a name's own
                // underscores are doubled to be shown as they are.
                menuItem.Header = action.DisplayName.Replace("_", "__");
                menuItem.Click += (object sender, RoutedEventArgs e) => action.Action();
                menuItems.Add(menuItem);
            }
            return menuItems;
        }

        #endregion
    }
}
