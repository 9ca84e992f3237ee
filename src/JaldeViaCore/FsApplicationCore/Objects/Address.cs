using System;
using System.Linq;

namespace JaldeVia.FsApplicationCore.Objects
{
    /// <summary>
    /// A postal address, such as the store's billing and shipping address.
    /// </summary>
    public class Address
    {
        #region Properties

        public string Name { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }

        /// <summary>
        /// No part of the address is filled in.
        /// </summary>
        public bool IsEmpty
        {
            get { return this.GetLines().Length == 0; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The address as it is written on a letter: name, address lines, zip code and city, one a
        /// line; blank parts are left out.
        /// </summary>
        public override string ToString()
        {
            return string.Join(Environment.NewLine, this.GetLines());
        }

        private string[] GetLines()
        {
            string place = string.Format("{0} {1}", this.ZipCode, this.City).Trim();
            return new string[] { this.Name, this.Address1, this.Address2, place }
                .Where(line => !string.IsNullOrWhiteSpace(line))
                .Select(line => line.Trim())
                .ToArray();
        }

        #endregion
    }
}
