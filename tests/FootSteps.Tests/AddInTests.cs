using System;
using System.IO;
using System.Linq;
using JaldeVia.FootSteps;
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.AddIns;
using JaldeVia.FsApplicationCore.Data;
using JaldeVia.FsApplicationCore.Objects;
using Xunit;

namespace FootSteps.Tests
{
    /// <summary>
    /// The customer, scan and analysis tabs, with the kernel as the host that makes their
    /// add-ins. The FootSteps add-in classes override a method that returns a WPF type, so they
    /// can't be loaded here: the tests call the view-free workers of the add-in bases that the
    /// add-ins' public methods run. Each test has its own data folders in the temporary folder.
    /// </summary>
    [Collection("Global")]
    public class AddInTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "AddInTests_" + Guid.NewGuid().ToString("N"));
        private readonly SelectFeetUserInterface m_UserInterface = new SelectFeetUserInterface();
        private readonly FootStepsCoreApplication m_Kernel;

        public AddInTests()
        {
            Global.LocalSettingsDirectory = Path.Combine(m_Folder, "Local");
            Global.DatabaseDirectory = Path.Combine(m_Folder, "Data");
            Global.CustomerScansDirectory = Path.Combine(m_Folder, "Data", "Scans");
            Global.DatabaseVersion = Global.MaxDatabaseVersion;
            Database.EnsureDefaultDatabase();
            m_Kernel = new FootStepsCoreApplication(m_UserInterface);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        private static Customer SaveNew(string firstName, string lastName, bool visibleInPrivacyMode)
        {
            Customer customer = new Customer { FirstName = firstName, LastName = lastName, IsVisibleInPrivacyMode = visibleInPrivacyMode };
            customer.SaveCustomer();
            return customer;
        }

        [Fact]
        public void CustomerListFollowsSearchAndPrivacyMode()
        {
            SaveNew("Ben", "Miller", false);
            SaveNew("Anna", "Miller", true);
            SaveNew("Carl", "Stone", true);

            Assert.Equal(new[] { "Anna", "Ben" }, CustomerMgmtAddIn.GetCustomers(m_Kernel, "mill").Select(c => c.FirstName));

            m_Kernel.PrivacyModeEnabled = true;
            Assert.Equal(new[] { "Anna", "Carl" }, CustomerMgmtAddIn.GetCustomers(m_Kernel, string.Empty).Select(c => c.FirstName));
        }

        [Theory]
        [InlineData(DlgResult.No, false)]
        [InlineData(DlgResult.Yes, true)]
        public void DeleteAsksFirstAndReplacesTheCurrentCustomer(DlgResult answer, bool deleted)
        {
            Customer customer = SaveNew("Anna", "Miller", false);
            m_Kernel.SetCustomer(customer);
            m_UserInterface.MessageBoxAnswer = answer;

            Assert.Equal(deleted, CustomerMgmtAddIn.DeleteCustomer(m_Kernel, customer));

            Assert.Equal(deleted, Customer.Load(customer.CustomerID) == null);
            Assert.Equal(deleted, Customer.IsTemporary(m_Kernel.Customer));
        }

        [Fact]
        public void FeetTabsNeedAScanOfBothFeet()
        {
            Customer customer = SaveNew("Anna", "Miller", false);
            string message;

            Assert.False(FsPictureBoxAddIn.ValidateFootImages(null, out message));
            Assert.False(FsPictureBoxAddIn.ValidateFootImages(customer, out message));
            Assert.False(string.IsNullOrEmpty(message));

            customer.CurrentScanData = new ScanData { LeftFootImageFileName = "left.png", RightFootImageFileName = "right.png" };
            Assert.True(FsPictureBoxAddIn.ValidateFootImages(customer, out message));
            Assert.Null(message);
        }

        /// <summary>
        /// "No scan" keeps its result without images; the orders tab takes it, the other feet tabs
        /// don't.
        /// </summary>
        [Fact]
        public void NoScanKeepsTheChosenFootTypeAndShoeSize()
        {
            Customer customer = SaveNew("Anna", "Miller", false);
            string message;
            m_UserInterface.Dialog.FootType = FootType.ClassicHighArch;
            m_UserInterface.Dialog.ShoeSize = 8.5f;
            m_UserInterface.Dialog.ShoeSizeUnit = ShoeSizeUnit.UKshoeSize;
            Assert.False(OrdersAddIn.ValidateScanResult(customer, out message));

            ScanAddIn.SelectFeet(m_Kernel, customer);

            Assert.True(OrdersAddIn.ValidateScanResult(customer, out message));
            Assert.False(FsPictureBoxAddIn.ValidateFootImages(customer, out message));

            ScanData kept = Customer.Load(customer.CustomerID).GetAllScanData().Single();
            Assert.Equal(FootType.ClassicHighArch, kept.FootType);
            Assert.Equal(8.5f, kept.ShoeSize);
            Assert.Equal(ShoeSizeUnit.UKshoeSize, kept.ShoeSizeUnit);
            Assert.False(kept.HasLeftAndRightImages);
        }
    }

    /// <summary>
    /// The main window's stand-in with a feet dialog that answers OK with the values set.
    /// </summary>
    public class SelectFeetUserInterface : TestUserInterface, IFeetScanApplicationUI
    {
        public ChosenFeetDialog Dialog { get; } = new ChosenFeetDialog();

        public new ISelectFeetDialog GetSelectFeetDialog() => Dialog;
    }

    /// <summary>
    /// Stands in for SelectFeetDialog, which can't run here.
    /// </summary>
    public class ChosenFeetDialog : ISelectFeetDialog
    {
        public FootType FootType { get; set; }
        public float ShoeSize { get; set; }
        public ShoeSizeUnit ShoeSizeUnit { get; set; }

        public DlgResult ShowDialog() => DlgResult.OK;
    }
}
