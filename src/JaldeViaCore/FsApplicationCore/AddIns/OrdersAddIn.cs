using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;

using JaldeVia.FsApplicationCore.Files;
using JaldeVia.FsApplicationCore.Objects;

namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// Base of the orders add-in: the insole order of the current customer (its items, see
    /// <see cref="InsoleOrder"/>), written to the order files (<see cref="CreateAttachmentFile"/>)
    /// and sent through the user's mail program (<see cref="SendEMail"/>). A new customer starts
    /// a new order. Save, save file and send are shown while the order has items.
    /// </summary>
    public abstract class OrdersAddIn : FsPictureBoxAddIn
    {
        #region Constants

        private const string SaveButtonName = "SaveButton";
        private const string SaveFileButtonName = "SaveFileButton";
        private const string SendMailButtonName = "SendMailButton";

        #endregion

        #region Private Fields

        private readonly InsoleOrder m_Order = new InsoleOrder();
        private bool m_HasItems;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the add-in.
        /// </summary>
        /// <param name="addInHost">The kernel that makes the add-in.</param>
        protected OrdersAddIn(IFeetScanApplicationAddInHost addInHost)
            : base(addInHost)
        {
            m_Order.Items.CollectionChanged += this.OrderItems_CollectionChanged;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when a new order is started.
        /// </summary>
        public event EventHandler OrderCleared;

        /// <summary>
        /// Raised when save, save file or send is to be shown or hidden.
        /// </summary>
        public event EventHandler<VisibilityChangedEventArgs> ButtonVisibilityChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the items of the order.
        /// </summary>
        public ObservableCollection<OrderItem> OrderItems
        {
            get { return m_Order.Items; }
        }

        /// <summary>
        /// Gets the store's billing address.
        /// </summary>
        public Address BillingAddress
        {
            get { return this.AddInHost.BillingAddress; }
        }

        /// <summary>
        /// Gets the store's shipping address.
        /// </summary>
        public Address ShippingAddress
        {
            get { return this.AddInHost.ShippingAddress; }
        }

        /// <summary>
        /// Gets the left foot image shown (the edited one where there is one); null without one.
        /// </summary>
        public Image LeftFootImage
        {
            get { return GetImage(this.PictureBoxLeft.Picture); }
        }

        /// <summary>
        /// Gets the right foot image shown (the edited one where there is one); null without one.
        /// </summary>
        public Image RightFootImage
        {
            get { return GetImage(this.PictureBoxRight.Picture); }
        }

        /// <summary>
        /// Gets a new pressure map of the left foot, in the saturation and gamma kept by the
        /// pressure analysis; null without a pressure analysis.
        /// </summary>
        public Image LeftPressureImage
        {
            get { return this.CreatePressureImage(this.LeftFootImage); }
        }

        /// <summary>
        /// Gets a new pressure map of the right foot, in the saturation and gamma kept by the
        /// pressure analysis; null without a pressure analysis.
        /// </summary>
        public Image RightPressureImage
        {
            get { return this.CreatePressureImage(this.RightFootImage); }
        }

        /// <summary>
        /// Gets whether save is shown: while the order has items.
        /// </summary>
        public bool ShowSaveButton
        {
            get { return m_Order.Items.Count > 0; }
        }

        /// <summary>
        /// Gets whether save file is shown: while the order has items.
        /// </summary>
        public bool ShowSaveFileButton
        {
            get { return m_Order.Items.Count > 0; }
        }

        /// <summary>
        /// Gets whether send is shown: while the order has items.
        /// </summary>
        public bool ShowSendMailButton
        {
            get { return m_Order.Items.Count > 0; }
        }

        /// <summary>
        /// Gets the document of the customer that the order was last written to; null until it
        /// is written.
        /// </summary>
        public CustomerDocument LastOrderDocument
        {
            get { return m_Order.LastDocument; }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the add-in's view; null until it is made.
        /// </summary>
        protected abstract IOrdersControl UserControl { get; }

        #endregion

        #region Add-In Members

        public override int GetSortIdentifier()
        {
            return 70;
        }

        public override string GetName()
        {
            return "OrdersAddIn";
        }

        /// <summary>
        /// The add-in needs a customer with a scan of both feet or a "No scan" result.
        /// </summary>
        public override bool ValidateRequiredData(Customer customer, out string message)
        {
            return ValidateScanResult(customer, out message);
        }

        /// <summary>
        /// Gets the analyzer of the foot shown; for a "No scan" result (no images), one with the
        /// foot type chosen.
        /// </summary>
        public override IFootAnalyzer GetAnalyzer(Side side)
        {
            return base.GetAnalyzer(side) ?? new FsFootAnalyzer(this.Customer.CurrentScanData.FootType, side);
        }

        /// <summary>
        /// Hands the customer to the add-in; another customer than before starts a new order. The
        /// view shows the customer when both feet were scanned or "No scan" was chosen.
        /// </summary>
        public override void SetCustomer(Customer customer)
        {
            Customer previous = this.Customer;
            bool sameCustomer = customer == previous
                || (customer != null && previous != null && customer.CustomerID > 0 && customer.CustomerID == previous.CustomerID);

            base.SetCustomer(customer);
            if (!sameCustomer)
            {
                this.ClearOrder();
            }

            string message;
            if (this.UserControl != null && ValidateScanResult(customer, out message))
            {
                this.UserControl.Initialize(customer);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Appends one pair of an insole model to the order, in the shoe size of the customer's
        /// scan.
        /// </summary>
        public void AddOrderItem(InsoleCategory category, InsoleItem item, string insoleTypeText)
        {
            m_Order.AddItem(category, item, insoleTypeText, this.Customer.CurrentScanData);
        }

        /// <summary>
        /// Removes the item at the index from the order.
        /// </summary>
        public void RemoveOrderItem(int index)
        {
            m_Order.RemoveItem(index);
        }

        /// <summary>
        /// Gives every item of the order the insole type.
        /// </summary>
        public void UpdateInsoleType(string insoleTypeText)
        {
            m_Order.UpdateInsoleType(insoleTypeText);
        }

        /// <summary>
        /// Shows that the user has to wait.
        /// </summary>
        public void BeginWait()
        {
            this.AddInHost.BeginWait();
        }

        /// <summary>
        /// Ends a <see cref="BeginWait"/>.
        /// </summary>
        public void EndWait()
        {
            this.AddInHost.EndWait();
        }

        /// <summary>
        /// Gets a file name for an order of the current customer made now, with the extension.
        /// </summary>
        public string GetAttachmentFileName(string extension)
        {
            return InsoleOrder.GetFileName(this.Customer, DateTime.Now, extension);
        }

        /// <summary>
        /// Writes the order of the current customer (see <see cref="InsoleOrder.Write"/>) and keeps
        /// it as the customer's <see cref="LastOrderDocument"/>.
        /// </summary>
        /// <param name="sendPressureImages">Add the pressure images, when there is a pressure analysis.</param>
        /// <param name="sendShippingAddress">Write the shipping address.</param>
        /// <param name="leftFootTypeText">The text of the left foot type.</param>
        /// <param name="rightFootTypeText">The text of the right foot type.</param>
        /// <param name="orderItems">The items ordered.</param>
        /// <param name="annotations">The annotations.</param>
        /// <param name="orderRtfText">The order as RTF.</param>
        /// <param name="csvText">The order as CSV.</param>
        /// <param name="orderPdfFilePath">The PDF file.</param>
        /// <returns>The archive (.fsdx) file.</returns>
        public string CreateAttachmentFile(bool sendPressureImages, bool sendShippingAddress, string leftFootTypeText,
            string rightFootTypeText, IEnumerable<OrderItem> orderItems, string annotations, out string orderRtfText,
            out string csvText, out string orderPdfFilePath)
        {
            Customer customer = this.Customer;
            IDictionary<string, byte[]> pressureImages = null;
            if (sendPressureImages && customer.CurrentScanData.HasPressureAnalysis)
            {
                pressureImages = this.GetPressureImages();
            }
            return m_Order.Write(customer, this.BillingAddress, sendShippingAddress ? this.ShippingAddress : null,
                leftFootTypeText, rightFootTypeText, orderItems, annotations, pressureImages,
                out orderRtfText, out csvText, out orderPdfFilePath);
        }

        /// <summary>
        /// Writes the message with its attachment as an unsent e-mail for the user's mail program
        /// (see <see cref="OrderMail"/>).
        /// </summary>
        /// <param name="to">The recipient's address.</param>
        /// <param name="subject">The subject.</param>
        /// <param name="body">The text.</param>
        /// <param name="attachmentPath">The file attached.</param>
        /// <param name="openMailProgram">Open the message in the mail program.</param>
        /// <returns>The message file.</returns>
        public string SendEMail(string to, string subject, string body, string attachmentPath, bool openMailProgram)
        {
            string fileName = OrderMail.WriteUnsentMail(to, subject, body, attachmentPath);
            if (openMailProgram)
            {
                Global.ExecuteFile(fileName);
            }
            return fileName;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Gets whether the customer's current scan data holds both feet or the foot type of a
        /// "No scan" result; otherwise <paramref name="message"/> says that a scan is needed.
        /// </summary>
        internal static bool ValidateScanResult(Customer customer, out string message)
        {
            if (customer != null && customer.CurrentScanData.FootType != FootType.Unknown)
            {
                message = null;
                return true;
            }
            return ValidateFootImages(customer, out message);
        }

        #endregion

        #region Private Methods

        private void ClearOrder()
        {
            m_Order.Clear();
            EventHandler handler = this.OrderCleared;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OrderItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            bool hasItems = m_Order.Items.Count > 0;
            if (hasItems != m_HasItems)
            {
                m_HasItems = hasItems;
                this.OnButtonVisibilityChanged(SaveButtonName, this.ShowSaveButton);
                this.OnButtonVisibilityChanged(SaveFileButtonName, this.ShowSaveFileButton);
                this.OnButtonVisibilityChanged(SendMailButtonName, this.ShowSendMailButton);
            }
        }

        private void OnButtonVisibilityChanged(string name, bool isVisible)
        {
            EventHandler<VisibilityChangedEventArgs> handler = this.ButtonVisibilityChanged;
            if (handler != null)
            {
                handler(this, new VisibilityChangedEventArgs(name, isVisible));
            }
        }

        private static Image GetImage(FsImage image)
        {
            return FsImage.IsNullOrEmpty(image) ? null : image.Picture;
        }

        private Image CreatePressureImage(Image footImage)
        {
            Bitmap bitmap = footImage as Bitmap;
            if (bitmap == null || !this.Customer.CurrentScanData.HasPressureAnalysis)
            {
                return null;
            }
            using (Bitmap map = PressureAnalysisAddIn.CreatePressureMap(bitmap))
            using (ImageAttributes attr = new ImageAttributes())
            {
                attr.SetColorMatrix(GdiHelpers.CreateCorrectionMatrix(1f, 1f, this.LoadSaturation()));
                attr.SetGamma(this.LoadGamma());
                return GdiHelpers.DrawScaled(map, map.Width, map.Height, attr);
            }
        }

        /// <summary>
        /// The pressure images as PNG files by their name in the order archive. Kept apart, so
        /// that writing an order without them needs no image types.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IDictionary<string, byte[]> GetPressureImages()
        {
            Dictionary<string, byte[]> images = new Dictionary<string, byte[]>();
            AddPngImage(images, "LeftPressure.png", this.LeftPressureImage);
            AddPngImage(images, "RightPressure.png", this.RightPressureImage);
            return images;
        }

        private static void AddPngImage(Dictionary<string, byte[]> images, string name, Image image)
        {
            if (image == null)
            {
                return;
            }
            using (image)
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                images[name] = stream.ToArray();
            }
        }

        #endregion
    }
}
