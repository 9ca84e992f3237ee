// Stand-in for the scanner driver (TWAIN/WIA), which can't run here: a scanner source as the
// driver lists it. The stand-in lists one test scanner.
using System;

namespace JaldeVia.ImageAcquisition
{
    /// <summary>
    /// A scanner source: its driver interface ("TWAIN" or "WIA"), its id and its name.
    /// </summary>
    public sealed class ScannerDriverInfo : IEquatable<ScannerDriverInfo>
    {
        #region Members

        private static readonly ScannerDriverInfo s_Empty = new ScannerDriverInfo();
        private readonly string m_Interface;
        private readonly string m_Id;
        private readonly string m_Name;

        #endregion

        #region Constructors

        /// <summary>
        /// No scanner (equal to <see cref="Empty"/>).
        /// </summary>
        public ScannerDriverInfo() : this(string.Empty, string.Empty, string.Empty)
        {
        }

        public ScannerDriverInfo(string driverInterface, string id, string name)
        {
            m_Interface = driverInterface ?? string.Empty;
            m_Id = id ?? string.Empty;
            m_Name = name ?? string.Empty;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the "no scanner" item.
        /// </summary>
        public static ScannerDriverInfo Empty
        {
            get { return s_Empty; }
        }

        /// <summary>Gets the driver interface ("TWAIN" or "WIA").</summary>
        public string Interface
        {
            get { return m_Interface; }
        }

        /// <summary>Gets the source id.</summary>
        public string Id
        {
            get { return m_Id; }
        }

        /// <summary>Gets the source name.</summary>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>Gets whether this is no scanner.</summary>
        public bool IsEmpty
        {
            get { return m_Id.Length == 0; }
        }

        #endregion

        #region Methods

        public bool Equals(ScannerDriverInfo other)
        {
            return other != null && m_Interface == other.m_Interface && m_Id == other.m_Id && m_Name == other.m_Name;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ScannerDriverInfo);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(m_Interface, m_Id, m_Name);
        }

        /// <summary>
        /// The text of the scanner combo boxes.
        /// </summary>
        public override string ToString()
        {
            return IsEmpty ? "(no scanner)" : string.Format("{0} ({1})", m_Name, m_Interface);
        }

        #endregion
    }
}
