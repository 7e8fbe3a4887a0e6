/*
 * Carries a tax debtor's identifier and company name as plain strings behind properties; its COM
 * AutoDual interface and fixed Guid expose it to COM clients, and it is marked serializable.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;


namespace Bratania.Services.Declarations.Protocol
{
    [Serializable, ClassInterface(ClassInterfaceType.AutoDual), Guid("8AF71CE4-9B24-4fb0-B60F-F472D89567CE")]
    public class TaxDebtorInfo
    {
        private string _taxDebtorId;
        private string _taxDebtorName;

        /// <summary>
        /// Null until assigned; no format check is made.
        /// </summary>
        public string TaxDebtorId
        {
            get { return _taxDebtorId; }
            set { _taxDebtorId = value; }
        }

        /// <summary>
        /// Raison sociale du redevable.
        /// </summary>
        public string TaxDebtorName
        {
            get { return _taxDebtorName; }
            set { _taxDebtorName = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public TaxDebtorInfo() { }
    }
}
