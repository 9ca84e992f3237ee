using System;

namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// A menu command an add-in (or the info videos) puts into the main window's menu: the text
    /// shown and what a click does. <see cref="MenuActionHelper"/> makes the menu item from it.
    /// </summary>
    public class MenuAction
    {
        #region Private Fields

        private readonly string m_DisplayName;
        private readonly Action m_Action;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a menu action.
        /// </summary>
        /// <param name="displayName">Text of the menu item, shown as it is.</param>
        /// <param name="action">Run when the menu item is clicked.</param>
        public MenuAction(string displayName, Action action)
        {
            m_DisplayName = displayName;
            m_Action = action;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the text of the menu item.
        /// </summary>
        public string DisplayName
        {
            get { return m_DisplayName; }
        }

        /// <summary>
        /// Gets what a click on the menu item runs.
        /// </summary>
        public Action Action
        {
            get { return m_Action; }
        }

        #endregion
    }
}
