using System.ComponentModel;

namespace JaldeVia.FsApplicationCore.Objects
{
    /// <summary>
    /// An item of an insole order: an insole model of a category, with its insole type, shoe size
    /// and number of pairs. The orders view shows one column a public property.
    /// </summary>
    public class OrderItem : INotifyPropertyChanged
    {
        #region Fields

        private string m_InsoleType;

        #endregion

        #region Construction

        /// <summary>
        /// Creates an item of one pair.
        /// </summary>
        /// <param name="category">The name of the model's category.</param>
        /// <param name="itemText">The name of the model.</param>
        /// <param name="insoleType">The insole type.</param>
        /// <param name="shoeSize">The shoe size with its unit.</param>
        public OrderItem(string category, string itemText, string insoleType, string shoeSize)
        {
            this.CategoryA = category;
            this.ItemText = itemText;
            this.m_InsoleType = insoleType;
            this.ShoeSize = shoeSize;
            this.Quantity = 1;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when <see cref="InsoleType"/> changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the model's category.
        /// </summary>
        public string CategoryA { get; private set; }

        /// <summary>
        /// Gets the name of the model.
        /// </summary>
        public string ItemText { get; private set; }

        /// <summary>
        /// Gets or sets the insole type.
        /// </summary>
        public string InsoleType
        {
            get { return this.m_InsoleType; }
            set
            {
                if (this.m_InsoleType != value)
                {
                    this.m_InsoleType = value;
                    PropertyChangedEventHandler handler = this.PropertyChanged;
                    if (handler != null)
                    {
                        handler(this, new PropertyChangedEventArgs("InsoleType"));
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the shoe size with its unit.
        /// </summary>
        public string ShoeSize { get; set; }

        /// <summary>
        /// Gets or sets the number of pairs.
        /// </summary>
        public int Quantity { get; set; }

        #endregion
    }
}
