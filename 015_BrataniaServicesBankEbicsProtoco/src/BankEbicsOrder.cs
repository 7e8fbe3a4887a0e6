/*
 * Describes an order to run. An enum says what kind of target Parameter names, and IsTest flags a
 * test run. The class only stores these values and checks none of them.
 */
using System;

namespace Bratania.Services.BankEbics.Protocol
{
    /// <summary>
    /// COM callers and serialized data hold these explicit numbers, so existing members must keep
    /// their values.
    /// </summary>
    public enum BkEBankEbicsOrderType
    {
        Unknown = 0,
        Session = 1,
        Fichier = 2,
        ServiceName = 3,
        ServiceType = 4
    }

    [Serializable()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("468c8c39-4c32-df2e-6405-8480bc5d4f95")]
    public class BankEbicsOrder
    {
        /// <summary>
        /// Starts as Unknown (0) until set, since that is the enum's zero value.
        /// </summary>
        private BkEBankEbicsOrderType        _orderType;
        private string               _parameter;
        private bool                 _isTest;
        
        public BkEBankEbicsOrderType OrderType
        {
            get { return _orderType; }
            set { _orderType = value; }
        }

        public string Parameter
        {
            get { return _parameter; }
            set { _parameter = value; }
        }

        public bool IsTest
        {
            get { return _isTest; }
            set { _isTest = value; }
        }

    }
}
