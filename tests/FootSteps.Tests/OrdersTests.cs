/*
 * Drives the insole order code directly. InsoleCategory turns the files of a category folder into
 * models, and InsoleOrder collects items in the scan's shoe size and writes an order archive
 * holding a PDF, RTF, CSV and the foot images. OrderMail wraps a file into an unsent e-mail
 * message. The kernel only supplies the billing address and client number that are passed into
 * Write. The settings, data and orders directories and the CSV separator are static Global state,
 * so the constructor sets them for each test and creates the folder, which lets Dispose delete it
 * without checking.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using JaldeVia;
using JaldeVia.FootSteps;
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.Files;
using JaldeVia.FsApplicationCore.Objects;
using MimeKit;
using Xunit;

namespace FootSteps.Tests
{
    /// <summary>
    /// The orders tab. Its add-in class overrides a method that returns a WPF type, so it can't be
    /// loaded here: the tests use the order worker the add-in forwards to (<see cref="InsoleOrder"/>,
    /// <see cref="OrderMail"/>), with the kernel as the host that gives the store's addresses. Each
    /// test has its own folders in the temporary folder.
    /// </summary>
    [Collection("Global")]
    public class OrdersTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "OrdersTests_" + Guid.NewGuid().ToString("N"));

        public OrdersTests()
        {
            // Created up front because Dispose deletes without checking, and Directory.Delete
            // throws on a missing folder.
            Directory.CreateDirectory(m_Folder);
            Global.LocalSettingsDirectory = Path.Combine(m_Folder, "Local");
            Global.DatabaseDirectory = Path.Combine(m_Folder, "Data");
            Global.OrdersStorageDirectory = Path.Combine(m_Folder, "Orders");
            // The CSV assertions below match on ';', so the separator is fixed here.
            Global.CsvExportSeparatorChar = ';';
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// A category folder: a model a file name, hidden files left out.
        /// </summary>
        private InsoleCategory CreateCategory()
        {
            string directory = Path.Combine(m_Folder, "Insoles", "Sport");
            Directory.CreateDirectory(directory);
            // Running.png and Running.txt share a name and give one model, and .hidden is left
            // out, so the category holds Running and then Trail.
            foreach (string name in new[] { "Trail.png", "Running.png", "Running.txt", ".hidden" })
            {
                File.WriteAllText(Path.Combine(directory, name), name);
            }
            return new InsoleCategory(directory);
        }

        private static InsoleOrder CreateOrder(InsoleCategory category)
        {
            ScanData scan = new ScanData { ShoeSize = 42.5f, ShoeSizeUnit = ShoeSizeUnit.EUshoeSize };
            InsoleOrder order = new InsoleOrder();
            // Items[0] is Running and Items[1] is Trail; both get the scan's size of 42.5 EU.
            order.AddItem(category, category.Items[0], "Cushioning insole", scan);
            order.AddItem(category, category.Items[1], "Cushioning insole", scan);
            return order;
        }

        [Fact]
        public void ItemsAreAddedInTheShoeSizeOfTheScanAndRemoved()
        {
            InsoleCategory category = CreateCategory();
            Assert.Equal(new[] { "Running", "Trail" }, category.Items.Select(item => item.Name));

            InsoleOrder order = CreateOrder(category);
            // Runs before RemoveItem, so the item that remains must show the new type.
            order.UpdateInsoleType("Guiding insole");
            // Index 0 is Running, so Trail is the item that stays.
            order.RemoveItem(0);

            OrderItem remaining = Assert.Single(order.Items);
            Assert.Equal("Sport", remaining.CategoryA);
            Assert.Equal("Trail", remaining.ItemText);
            Assert.Equal("Guiding insole", remaining.InsoleType);
            // The size is written with at most one decimal, followed by the text of LabelEU: 42.5
            // gives "42.5" and then that label.
            Assert.Equal(string.Format("{0:0.#} {1}", 42.5f, LngTextProvider.GetText("LabelEU")), remaining.ShoeSize);
        }

        [Fact]
        public void OrderOfTwoItemsIsWrittenAsArchiveWithPdfCsvAndFootImages()
        {
            FootStepsCoreApplication kernel = new FootStepsCoreApplication(new TestUserInterface());
            kernel.BillingAddress.Name = "Stride Shop";
            kernel.BillingAddress.City = "Springfield";
            kernel.ClientIKNo = "330123456";
            string leftImage = Path.Combine(m_Folder, "left.png");
            string rightImage = Path.Combine(m_Folder, "right.png");
            File.WriteAllBytes(leftImage, new byte[] { 1, 2, 3 });
            File.WriteAllBytes(rightImage, new byte[] { 4, 5, 6 });
            Customer customer = new Customer { FirstName = "Jürgen", LastName = "Müller" };
            customer.CurrentScanData = new ScanData { LeftFootImageFileName = leftImage, RightFootImageFileName = rightImage };
            InsoleOrder order = CreateOrder(CreateCategory());

            string rtf, csv, pdf;
            // The call returns the archive path. The assertions treat rtf and csv as the document
            // text and pdf as a file path.
            string archive = order.Write(customer, kernel.BillingAddress, null, "Normal foot", "Flat foot",
                order.Items, "Heel spur left", null, out rtf, out csv, out pdf);

            Assert.Equal(Global.OrdersStorageDirectory, Path.GetDirectoryName(archive));
            Assert.Equal(".fsdx", Path.GetExtension(archive));
            Assert.Equal(archive, order.LastDocument.FilePath);
            // A PDF file starts with the %PDF header, which is read here from the file itself.
            Assert.Equal("%PDF", File.ReadAllText(pdf).Substring(0, 4));
            using (ZipArchive zip = ZipFile.OpenRead(archive))
            {
                // Sorted ordinally so the check does not depend on the order in which the entries
                // were written.
                Assert.Equal(new[] { "LeftFoot.png", "Order.csv", "Order.pdf", "Order.rtf", "RightFoot.png" },
                    zip.Entries.Select(entry => entry.FullName).OrderBy(name => name, StringComparer.Ordinal));
            }
            // Rows end in CRLF. A header plus one row per item, Running then Trail, gives three
            // lines.
            string[] lines = csv.TrimEnd().Split("\r\n");
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("Date;Store;ClientName;ClientDescription;ClientIKNo;SiteInfo;FirstName;LastName;LeftFootType;", lines[0]);
            // The empty fields after the store are ClientName and ClientDescription, which the
            // test never sets, and SiteInfo after the client number.
            Assert.Contains(";Stride Shop;;;330123456;;Jürgen;Müller;Normal foot;Flat foot;Sport;Running;Cushioning insole;", lines[1]);
            Assert.EndsWith(";1;Heel spur left", lines[2]);
            // RTF holds ASCII only: other characters are Unicode escapes.
            Assert.Contains(@"M\u252?ller", rtf);
            Assert.Contains("Springfield", rtf);
            Assert.Contains(": 330123456", rtf);
            // Saved, then sent within a second: the orders already written keep their files.
            for (int seconds = 0; seconds < 3; seconds++)
            {
                // GetFileName builds the name from the customer and a time. Files for now and the
                // next two seconds occupy the names a second Write could choose, so Write must
                // pick another name instead of overwriting one of them.
                File.WriteAllText(Path.Combine(Global.OrdersStorageDirectory, InsoleOrder.GetFileName(customer, DateTime.Now.AddSeconds(seconds), ".fsdx")), "kept");
            }
            string again = order.Write(customer, kernel.BillingAddress, null, "Normal foot", "Flat foot", order.Items, null, null, out rtf, out csv, out pdf);
            Assert.NotEqual("kept", File.ReadAllText(again));
        }

        [Fact]
        public void MailIsAnUnsentMessageFileHoldingTheAttachment()
        {
            string attachment = Path.Combine(m_Folder, "Order_Anna_Miller.fsdx");
            // The content is compared byte for byte after it is decoded below.
            File.WriteAllBytes(attachment, new byte[] { 80, 75, 5, 6 });

            string fileName = OrderMail.WriteUnsentMail("orders@example.com", "Insole order", "Two pairs", attachment);

            // The message file goes next to the attachment, with only the extension changed to
            // .eml.
            Assert.Equal(Path.ChangeExtension(attachment, ".eml"), fileName);
            MimeMessage message = MimeMessage.Load(fileName);
            // The X-Unsent header with value 1 marks the message as not yet sent.
            Assert.Equal("1", message.Headers["X-Unsent"]);
            Assert.Equal("orders@example.com", message.To.Mailboxes.Single().Address);
            MimePart part = Assert.IsType<MimePart>(message.Attachments.Single());
            Assert.Equal("Order_Anna_Miller.fsdx", part.FileName);
            using (MemoryStream content = new MemoryStream())
            {
                // DecodeTo undoes the transfer encoding used for the attachment, so the raw bytes
                // can be compared.
                part.Content.DecodeTo(content);
                Assert.Equal(new byte[] { 80, 75, 5, 6 }, content.ToArray());
            }
        }
    }
}
