using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// A category of insole models: a folder of the insole templates
    /// (<see cref="Global.GetInsoleTemplateDirectory"/>) named after the category, with one file a
    /// model (such as its picture), named after the model.
    /// </summary>
    public class InsoleCategory
    {
        #region Construction

        /// <summary>
        /// Reads the category of a folder: a model for each name of the files in it (hidden and
        /// system files left out), in alphabetical order.
        /// </summary>
        /// <param name="directoryPath">The folder of the category.</param>
        public InsoleCategory(string directoryPath)
        {
            this.Name = Path.GetFileName(directoryPath);
            this.Items = new DirectoryInfo(directoryPath).GetFiles()
                .Where(file => (file.Attributes & (FileAttributes.Hidden | FileAttributes.System)) == 0)
                .Select(file => Path.GetFileNameWithoutExtension(file.Name))
                .Where(name => name.Length > 0)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(name => name, StringComparer.CurrentCultureIgnoreCase)
                .Select(name => new InsoleItem(name))
                .ToList();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the category.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the models of the category.
        /// </summary>
        public IList<InsoleItem> Items { get; private set; }

        #endregion
    }
}
