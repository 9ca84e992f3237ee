using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using JaldeVia.FsApplicationCore.Objects;

namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// Base of the last fitting: a last chosen from the lasts palette (the categories and lasts
    /// of <see cref="Global.GetLastTemplateDirectory"/>) is laid over both feet, beside the
    /// feet's shoe sizes and ball widths.
    /// </summary>
    public abstract class LastFittingAddIn : FsPictureBoxAddIn
    {
        #region Constructor

        /// <summary>
        /// Creates the add-in.
        /// </summary>
        /// <param name="addInHost">The kernel that makes the add-in.</param>
        protected LastFittingAddIn(IFeetScanApplicationAddInHost addInHost)
            : base(addInHost)
        {
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the add-in's view; null until it is made.
        /// </summary>
        protected abstract ILastFittingControl UserControl { get; }

        #endregion

        #region Add-In Members

        public override int GetSortIdentifier()
        {
            return 60;
        }

        public override string GetName()
        {
            return "LastFittingAddIn";
        }

        /// <summary>
        /// Gets whether the user can hide the add-in: it can, in every mode.
        /// </summary>
        public override bool IsOptional()
        {
            return true;
        }

        /// <summary>
        /// Shows the customer's feet, under the last chosen, and their shoe sizes and ball widths.
        /// </summary>
        public override void SetCustomer(Customer customer)
        {
            base.SetCustomer(customer);
            if (this.UserControl != null)
            {
                this.UserControl.InitCustomer();
            }
        }

        /// <summary>
        /// Lets the view clear what it shows when another tab is shown.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
            if (this.UserControl != null)
            {
                this.UserControl.Clear();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the lasts palette: the categories, each with its lasts. The palette's tree has no
        /// item template of its own, so the categories get one (in the application's resources)
        /// that shows their lasts under them.
        /// </summary>
        public IEnumerable<LastPaletteItem> GetLastsPaletteItem()
        {
            DataTemplateKey key = new DataTemplateKey(typeof(LastPaletteCategoryItem));
            if (!Application.Current.Resources.Contains(key))
            {
                FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
                text.SetBinding(TextBlock.TextProperty, new Binding("Name"));
                Application.Current.Resources.Add(key, new HierarchicalDataTemplate(typeof(LastPaletteCategoryItem))
                {
                    ItemsSource = new Binding("Children"),
                    VisualTree = text
                });
            }
            return ReadLastsPalette(Global.GetLastTemplateDirectory(false));
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Reads the lasts palette of a lasts folder: each folder in it is a category, by name,
        /// and each image file in a category folder is a last, by name. Without the folder the
        /// palette is empty.
        /// </summary>
        internal static IList<LastPaletteItem> ReadLastsPalette(string directory)
        {
            List<LastPaletteItem> categories = new List<LastPaletteItem>();
            if (!Directory.Exists(directory))
            {
                return categories;
            }
            foreach (string categoryDirectory in Directory.GetDirectories(directory).OrderBy(name => name, StringComparer.OrdinalIgnoreCase))
            {
                LastPaletteCategoryItem category = new LastPaletteCategoryItem(Path.GetFileName(categoryDirectory));
                foreach (string fileName in Directory.GetFiles(categoryDirectory).Where(FileHelper.IsImageFile).OrderBy(name => name, StringComparer.OrdinalIgnoreCase))
                {
                    category.Children.Add(new LastPaletteImageItem(category.Name, fileName));
                }
                categories.Add(category);
            }
            return categories;
        }

        #endregion
    }
}
