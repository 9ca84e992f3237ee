using System;

namespace JaldeVia.FsApplicationCore.Objects
{
    /// <summary>
    /// An order document of a customer: a file in the orders folder, and whether the order is
    /// done.
    /// </summary>
    public class CustomerDocument
    {
        #region Construction

        internal CustomerDocument(int customerId, string filePath, DateTime creationUtc)
        {
            this.CustomerID = customerId;
            this.FilePath = filePath;
            this.CreationUtc = creationUtc;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The id in the database; 0 or less while not saved.
        /// </summary>
        public int DocumentID { get; internal set; }

        /// <summary>
        /// The customer the document belongs to.
        /// </summary>
        public int CustomerID { get; private set; }

        /// <summary>
        /// The document's file.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// When the document was made (UTC).
        /// </summary>
        public DateTime CreationUtc { get; private set; }

        /// <summary>
        /// The order is done.
        /// </summary>
        public bool IsDone { get; internal set; }

        #endregion
    }
}
