/*
 * Holds one file-based order: target BIC code, service type, file name, comment and a test flag.
 * These are serializable, COM-visible properties with no validation or other logic.
 */
using System;

namespace Bratania.Services.BankEbics.Protocol
{
    [Serializable()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("8c394c32-df2e-6405-8480-bc5d4f95468c")]
    public class BankEbicsOrderPaie
    {
        /// <summary>
        /// Each string stays null until set, and nothing here checks its format or presence.
        /// </summary>
        private string _codeBic;
        private string _serviceType;
        private string _fileName;
        private string _comment;
        /// <summary>
        /// False by default, so an order is not a test unless a caller sets it.
        /// </summary>
        private bool _isTest;

        public string CodeBic
        {
            get { return _codeBic; }
            set { _codeBic = value; }
        }

        public string ServiceType
        {
            get { return _serviceType; }
            set { _serviceType = value; }
        }

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        public bool IsTest
        {
            get { return _isTest; }
            set { _isTest = value; }
        }

    }
}
