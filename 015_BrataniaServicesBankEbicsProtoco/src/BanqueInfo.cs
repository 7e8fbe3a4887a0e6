/*
 * Models the bank configuration tree. BanksInfo wraps an array of BankInfo, and each BankInfo
 * carries connection identifiers, certificate strings, and arrays of ServiceInfo and UserInfo.
 * Each ServiceInfo names a bank, service, file and type, with its own UserInfo array and a test
 * flag. The classes are linked only by these array properties, and nothing here builds, searches
 * or checks them, so callers fill and walk the arrays themselves. Every class is serializable and
 * COM-visible with a fixed Guid, so these names and Guids form the contract with existing callers
 * and stored data.
 */
using System;

namespace Bratania.Services.BankEbics.Protocol
{
    /// <summary>
    /// The Guid fixes the COM class identity, so changing it breaks clients registered against the
    /// current value.
    /// </summary>
    [Serializable()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("FB981EC0-F95B-4467-AE27-A472582E9431")]
    public class BankInfo
    {
        private string _nom;
        private string _codeBank;
        private string _url;
        private string _partnerId;
        private string _hostId;
        /// <summary>
        /// Backs DefaultUserId; binary serialization keys on field names, so renaming this field
        /// changes the stored form even though the property name stays the same.
        /// </summary>
        private string _defautUserId;
        /// <summary>
        /// The certificate values are kept as opaque strings; this class does no parsing or key
        /// handling.
        /// </summary>
        private string _certificatE002;
        private string _certificatX002;
        private string _defaultCertificatA005;
        private string _defaultState;
        /// <summary>
        /// InstanceId is a plain string here as on ServiceInfo, HistoriqueInfo and SessionInfo, and
        /// nothing in these classes links those values.
        /// </summary>
        private string _instanceId;

        /// <summary>
        /// Both arrays start null rather than empty, so code reading ListUser or ListService must
        /// test for null before iterating.
        /// </summary>
        private UserInfo[] _listUser=null;
        private ServiceInfo[] _listService=null;

        public string InstanceId
        {
            get { return _instanceId; }
            set { _instanceId = value; }
        }

        public string Nom
        {
            get { return _nom; }
            set { _nom = value; }
        }

        public string CodeBank
        {
            get { return _codeBank; }
            set { _codeBank = value; }
        }

        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }
        public string PartnerId
        {
            get { return _partnerId; }
            set { _partnerId = value; }
        }

        public string HostId
        {
            get { return _hostId; }
            set { _hostId = value; }
        }
        public string DefaultUserId
        {
            get { return _defautUserId; }
            set { _defautUserId = value; }
        }
        /// <summary>
        /// Getter and setter pass the same array reference, so element changes a caller makes are
        /// visible through this object.
        /// </summary>
        public ServiceInfo[] ListService
        {
            get { return _listService; }
            set { _listService = value; }
        }

        /// <summary>
        /// Internal, so only code in this assembly can read or set the user list, and it is not on
        /// the public COM interface.
        /// </summary>
        internal UserInfo[] ListUser
        {
            get { return _listUser; }
            set { _listUser = value; }
        }

        public string CertificatE002
        {
            get { return _certificatE002; }
            set { _certificatE002 = value; }
        }

        public string CertificatX002
        {
            get { return _certificatX002; }
            set { _certificatX002 = value; }
        }

        public string DefaultCertificatA005
        {
            get { return _defaultCertificatA005; }
            set { _defaultCertificatA005 = value; }
        }
        public string DefaultState
        {
            get { return _defaultState; }
            set { _defaultState = value; }
        }

    }


    /// <summary>
    /// Top-level container for the bank list; ListBankInfo is null until assigned.
    /// </summary>
    [Serializable()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("37A65CF8-1CD4-427a-A6F2-12DC2A806A2E")]
    public class BanksInfo
    {
        private BankInfo[] _listBankInfo=null;

        public BankInfo[] ListBankInfo
        {
            get { return _listBankInfo; }
            set { _listBankInfo = value; }
        }
    }
    [Serializable()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("15013B09-FC13-442e-899B-62F24B719A36")]
    public class ServiceInfo
    {
        private string _nomBanque;
        private string _nomService;
        private string _nomFichier;
        private string _typeEbics;
        private string _typeService;
        /// <summary>
        /// Users attached to this service, kept apart from the bank-level ListUser; null until set.
        /// </summary>
        private UserInfo[] _listUserInfo = null;
        private bool _test;
        private string _instanceId;

        public string InstanceId
        {
            get { return _instanceId; }
            set { _instanceId= value;}
        }


        public UserInfo[] ListUserInfo
        {
            get { return _listUserInfo;}
            set{_listUserInfo=value;}
        }

        public string NomFichier
        {
            get { return _nomFichier; }
            set { _nomFichier = value;}
        }
        public string TypeEbics
        {
            get { return _typeEbics; }
            set { _typeEbics = value;}
        }

        public string TypeService
        {
            get { return _typeService; }
            set { _typeService = value;}
        }
        public string NomBanque
        {
            get { return _nomBanque; }
            set { _nomBanque = value;}
        }

        public string NomService
        {
            get { return _nomService; }
            set { _nomService = value;}
        }

        public bool Test
        {
            get { return _test; }
            set { _test = value;}
        }
    }
}
