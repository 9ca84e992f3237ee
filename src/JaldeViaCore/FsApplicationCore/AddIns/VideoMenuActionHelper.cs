using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldeVia.Controls;

namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// Makes the menu actions of the info videos the program ships.
    /// </summary>
    public static class VideoMenuActionHelper
    {
        #region Public Methods

        /// <summary>
        /// Makes one menu action per video file of the info videos folder
        /// (<see cref="Global.GetInfoVideosDirectory"/>), in the order of the file names. Each is
        /// named after its file (without extension) and plays it through the user interface.
        /// A missing folder gives none.
        /// </summary>
        /// <param name="ui">The user interface that plays the video.</param>
        public static IEnumerable<MenuAction> GetVideoMenuActions(IFeetScanApplicationUI ui)
        {
            List<MenuAction> menuActions = new List<MenuAction>();
            string directory = Global.GetInfoVideosDirectory(false);
            if (!Directory.Exists(directory))
            {
                return menuActions;
            }
            IEnumerable<string> videoFiles = Directory.GetFiles(directory)
                .Where(MediaFileHelper.IsVideoFile)
                .OrderBy(f => f, StringComparer.OrdinalIgnoreCase);
            foreach (string filePath in videoFiles)
            {
                menuActions.Add(new MenuAction(Path.GetFileNameWithoutExtension(filePath), () => ui.PlayMedia(filePath)));
            }
            return menuActions;
        }

        #endregion
    }
}
