using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

using JaldeVia.FsApplicationCore.Objects;

namespace JaldeVia.FsApplicationCore.Files
{
    /// <summary>
    /// The insole order of the current customer: its items, and the files the order is written
    /// to in <see cref="Global.OrdersStorageDirectory"/>: a PDF and an archive (.fsdx, a zip)
    /// that holds the order as RTF, CSV and PDF with the foot images and, when sent, the
    /// pressure images. The archive is kept as a document of the customer.
    /// </summary>
    public class InsoleOrder
    {
        #region Constants

        private const string ArchiveExtension = ".fsdx";
        private const string OrderEntryName = "Order";

        #endregion

        #region Fields

        private readonly ObservableCollection<OrderItem> m_Items = new ObservableCollection<OrderItem>();
        private CustomerDocument m_LastDocument;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the items of the order.
        /// </summary>
        public ObservableCollection<OrderItem> Items
        {
            get { return this.m_Items; }
        }

        /// <summary>
        /// Gets the document the order was last written to; null until it is written.
        /// </summary>
        public CustomerDocument LastDocument
        {
            get { return this.m_LastDocument; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Appends one pair of an insole model, in the shoe size of the scan data.
        /// </summary>
        /// <param name="category">The model's category.</param>
        /// <param name="item">The model.</param>
        /// <param name="insoleType">The insole type.</param>
        /// <param name="scanData">The customer's scan data, which gives the shoe size.</param>
        public void AddItem(InsoleCategory category, InsoleItem item, string insoleType, ScanData scanData)
        {
            this.m_Items.Add(new OrderItem(category.Name, item.Name, insoleType, GetShoeSizeText(scanData)));
        }

        /// <summary>
        /// Removes the item at the index.
        /// </summary>
        public void RemoveItem(int index)
        {
            this.m_Items.RemoveAt(index);
        }

        /// <summary>
        /// Gives every item the insole type.
        /// </summary>
        public void UpdateInsoleType(string insoleType)
        {
            foreach (OrderItem item in this.m_Items)
            {
                item.InsoleType = insoleType;
            }
        }

        /// <summary>
        /// Removes all items and forgets the last document, for a new order.
        /// </summary>
        public void Clear()
        {
            this.m_Items.Clear();
            this.m_LastDocument = null;
        }

        /// <summary>
        /// The file name of an order of the customer made at the time:
        /// "Order_&lt;name&gt;_&lt;yyyyMMdd_HHmmss&gt;" and the extension.
        /// </summary>
        public static string GetFileName(Customer customer, DateTime time, string extension)
        {
            string name = string.Format(CultureInfo.InvariantCulture, "{0}_{1}_{2:yyyyMMdd_HHmmss}{3}",
                OrderEntryName, customer.FullName, time, extension);
            char[] invalid = Path.GetInvalidFileNameChars();
            return new string(name.Select(c => invalid.Contains(c) || char.IsWhiteSpace(c) ? '_' : c).ToArray());
        }

        /// <summary>
        /// Writes the order: the PDF and the archive in <see cref="Global.OrdersStorageDirectory"/>,
        /// under a name no earlier order of the customer has.
        /// The archive holds the order as RTF, CSV and PDF, the foot images of the customer's
        /// scan data (the edited ones where there are) and the pressure images given; it becomes
        /// the <see cref="LastDocument"/> of the customer.
        /// </summary>
        /// <param name="customer">The customer.</param>
        /// <param name="billingAddress">The store's billing address; the order writes it with the store data
        /// of the running program (client name, description, IK number, site info).</param>
        /// <param name="shippingAddress">The store's shipping address; null when it is not sent.</param>
        /// <param name="leftFootType">The text of the left foot type.</param>
        /// <param name="rightFootType">The text of the right foot type.</param>
        /// <param name="items">The items ordered.</param>
        /// <param name="annotations">The annotations.</param>
        /// <param name="pressureImages">The pressure images by their file name in the archive;
        /// null when none are sent.</param>
        /// <param name="rtfText">The order as RTF.</param>
        /// <param name="csvText">The order as CSV, one line an item after a line of column names.</param>
        /// <param name="pdfFilePath">The PDF file.</param>
        /// <returns>The archive file.</returns>
        public string Write(Customer customer, Address billingAddress, Address shippingAddress, string leftFootType,
            string rightFootType, IEnumerable<OrderItem> items, string annotations, IDictionary<string, byte[]> pressureImages,
            out string rtfText, out string csvText, out string pdfFilePath)
        {
            DateTime time = DateTime.Now;
            string directory = Global.OrdersStorageDirectory;
            Directory.CreateDirectory(directory);
            string archivePath = Path.Combine(directory, GetFileName(customer, time, ArchiveExtension));
            // An order of the customer already written in this second keeps its files: this one
            // takes the name of the next free second.
            for (int seconds = 1; File.Exists(archivePath); seconds++)
            {
                archivePath = Path.Combine(directory, GetFileName(customer, time.AddSeconds(seconds), ArchiveExtension));
            }
            pdfFilePath = Path.ChangeExtension(archivePath, ".pdf");

            string title = string.Format("{0} {1}", LngTextProvider.GetText("LabelInsoleOrderFor").Trim(), customer.FullName);
            List<KeyValuePair<string, IList<string>>> sections = GetSections(customer, time, billingAddress, shippingAddress,
                leftFootType, rightFootType, items, annotations);
            rtfText = CreateRtf(title, sections);
            csvText = CreateCsv(customer, time, billingAddress, leftFootType, rightFootType, items, annotations);
            OrderPdfWriter.Write(pdfFilePath, title, sections);

            using (ZipArchive zip = ZipFile.Open(archivePath, ZipArchiveMode.Create))
            {
                AddEntry(zip, OrderEntryName + ".rtf", Encoding.ASCII.GetBytes(rtfText));
                AddEntry(zip, OrderEntryName + ".csv", new UTF8Encoding(true).GetPreamble().Concat(Encoding.UTF8.GetBytes(csvText)).ToArray());
                zip.CreateEntryFromFile(pdfFilePath, OrderEntryName + ".pdf");

                ScanData scan = customer.CurrentScanData;
                AddImageFile(zip, "LeftFoot", scan.LeftFootOverrideImageFileName, scan.LeftFootImageFileName);
                AddImageFile(zip, "RightFoot", scan.RightFootOverrideImageFileName, scan.RightFootImageFileName);
                if (pressureImages != null)
                {
                    foreach (KeyValuePair<string, byte[]> image in pressureImages)
                    {
                        AddEntry(zip, image.Key, image.Value);
                    }
                }
            }

            this.m_LastDocument = customer.AddDocument(archivePath);
            return archivePath;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The shoe size of the scan data with its unit; empty when there is none.
        /// </summary>
        private static string GetShoeSizeText(ScanData scanData)
        {
            if (scanData.ShoeSize <= 0f)
            {
                return string.Empty;
            }

            string unit;
            switch (scanData.ShoeSizeUnit)
            {
                case ShoeSizeUnit.Mondopoint:
                    unit = LngTextProvider.GetText("LabelMondopoint");
                    break;
                case ShoeSizeUnit.EUshoeSize:
                    unit = LngTextProvider.GetText("LabelEU");
                    break;
                case ShoeSizeUnit.UKshoeSize:
                    unit = LngTextProvider.GetText("LabelUK");
                    break;
                case ShoeSizeUnit.USshoeSizeMen:
                    unit = LngTextProvider.GetText("LabelUSMen");
                    break;
                case ShoeSizeUnit.USshoeSizeWomen:
                    unit = LngTextProvider.GetText("LabelUSWomen");
                    break;
                default:
                    unit = "cm";
                    break;
            }
            return string.Format("{0:0.#} {1}", scanData.ShoeSize, unit);
        }

        /// <summary>
        /// The parts of the order document: a heading (null for none) and its lines each.
        /// </summary>
        private static List<KeyValuePair<string, IList<string>>> GetSections(Customer customer, DateTime time,
            Address billingAddress, Address shippingAddress, string leftFootType, string rightFootType,
            IEnumerable<OrderItem> items, string annotations)
        {
            List<KeyValuePair<string, IList<string>>> sections = new List<KeyValuePair<string, IList<string>>>();
            AddSection(sections, null, string.Format("{0}: {1:g}", LngTextProvider.GetText("LabelOrderDate"), time),
                string.Format("{0}: {1}", LngTextProvider.GetText("LabelCustomer"), customer.FullName));
            FeetScanApplication store = FeetScanApplication.Current;
            AddSection(sections, LngTextProvider.GetText("LabelBillingAddress"), new string[] { store.ClientName, store.ClientDescription,
                string.IsNullOrWhiteSpace(store.ClientIKNo) ? null : string.Format("{0}: {1}", LngTextProvider.GetText("LabelClientIKNo"), store.ClientIKNo),
                billingAddress.ToString(), store.SiteInfo }.Where(text => !string.IsNullOrWhiteSpace(text)).ToArray());
            if (shippingAddress != null && !shippingAddress.IsEmpty)
            {
                AddSection(sections, LngTextProvider.GetText("LabelShippingAddress"), shippingAddress.ToString());
            }
            AddSection(sections, LngTextProvider.GetText("LabelFootType"),
                string.Format("{0}: {1}", LngTextProvider.GetText("LabelLeftFoot"), leftFootType),
                string.Format("{0}: {1}", LngTextProvider.GetText("LabelRightFoot"), rightFootType));
            AddSection(sections, LngTextProvider.GetText("LabelOrderItems"), items.Select(item =>
                string.Format("{0} x {1}", item.Quantity, string.Join(" - ",
                    new string[] { item.CategoryA, item.ItemText, item.InsoleType, item.ShoeSize }.Where(part => !string.IsNullOrWhiteSpace(part)))))
                .ToArray());
            if (!string.IsNullOrWhiteSpace(annotations))
            {
                AddSection(sections, LngTextProvider.GetText("LabelAnnotations"), annotations);
            }
            return sections;
        }

        /// <summary>
        /// Adds a section; a text of several lines gives one line each.
        /// </summary>
        private static void AddSection(List<KeyValuePair<string, IList<string>>> sections, string heading, params string[] texts)
        {
            IList<string> lines = texts.SelectMany(text => (text ?? string.Empty).Replace("\r\n", "\n").Split('\n')).ToList();
            sections.Add(new KeyValuePair<string, IList<string>>(heading, lines));
        }

        /// <summary>
        /// The order document as RTF: the title, then the sections with their headings in bold.
        /// Only ASCII is written; other characters are written as RTF Unicode escapes.
        /// </summary>
        private static string CreateRtf(string title, IEnumerable<KeyValuePair<string, IList<string>>> sections)
        {
            StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\f0\fs20 ");
            rtf.Append(@"{\b\fs28 ").Append(ToRtf(title)).Append(@"}\par\par ");
            foreach (KeyValuePair<string, IList<string>> section in sections)
            {
                if (section.Key != null)
                {
                    rtf.Append(@"{\b ").Append(ToRtf(section.Key)).Append(@"}\par ");
                }
                foreach (string line in section.Value)
                {
                    rtf.Append(ToRtf(line)).Append(@"\par ");
                }
                rtf.Append(@"\par ");
            }
            return rtf.Append('}').ToString();
        }

        private static string ToRtf(string text)
        {
            StringBuilder rtf = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    rtf.Append('\\').Append(c);
                }
                else if (c == '\t')
                {
                    rtf.Append(@"\tab ");
                }
                else if (c > 127)
                {
                    rtf.Append(@"\u").Append(((short)c).ToString(CultureInfo.InvariantCulture)).Append('?');
                }
                else if (c >= ' ')
                {
                    rtf.Append(c);
                }
            }
            return rtf.ToString();
        }

        /// <summary>
        /// The order as CSV with <see cref="Global.CsvExportSeparatorChar"/>: a line of column
        /// names, then one line an item.
        /// </summary>
        private static string CreateCsv(Customer customer, DateTime time, Address billingAddress, string leftFootType,
            string rightFootType, IEnumerable<OrderItem> items, string annotations)
        {
            char separator = Global.CsvExportSeparatorChar;
            StringBuilder csv = new StringBuilder();
            FeetScanApplication store = FeetScanApplication.Current;
            FeetScanApplication.AppendCsvLine(csv, separator, "Date", "Store", "ClientName", "ClientDescription", "ClientIKNo", "SiteInfo", "FirstName", "LastName", "LeftFootType", "RightFootType",
                "Category", "Item", "InsoleType", "ShoeSize", "Quantity", "Annotations");
            foreach (OrderItem item in items)
            {
                FeetScanApplication.AppendCsvLine(csv, separator, time.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture),
                    billingAddress.Name, store.ClientName, store.ClientDescription, store.ClientIKNo, store.SiteInfo, customer.FirstName, customer.LastName, leftFootType, rightFootType,
                    item.CategoryA, item.ItemText, item.InsoleType, item.ShoeSize,
                    item.Quantity.ToString(CultureInfo.InvariantCulture), annotations);
            }
            return csv.ToString();
        }

        private static void AddEntry(ZipArchive zip, string name, byte[] content)
        {
            using (Stream stream = zip.CreateEntry(name).Open())
            {
                stream.Write(content, 0, content.Length);
            }
        }

        /// <summary>
        /// Adds the first of the image files that exists, named with its extension.
        /// </summary>
        private static void AddImageFile(ZipArchive zip, string name, params string[] fileNames)
        {
            string fileName = fileNames.FirstOrDefault(file => !string.IsNullOrEmpty(file) && File.Exists(file));
            if (fileName != null)
            {
                zip.CreateEntryFromFile(fileName, name + Path.GetExtension(fileName));
            }
        }

        #endregion
    }
}
