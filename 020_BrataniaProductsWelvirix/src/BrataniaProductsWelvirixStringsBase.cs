namespace Bratania.Products.Welvirix
{
    using global::System;

    /// <summary>
    /// Texts of the Welvirix product, read from the embedded resources
    /// "Bratania.Products.Welvirix.BrataniaProductsWelvirixStringsBase".
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class BrataniaProductsWelvirixStringsBase
    {
        private static global::System.Resources.ResourceManager _resourceManager;
        private static global::System.Globalization.CultureInfo _resourceCulture;

        internal BrataniaProductsWelvirixStringsBase()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(_resourceManager, null)) {
                    _resourceManager = new global::System.Resources.ResourceManager("Bratania.Products.Welvirix.BrataniaProductsWelvirixStringsBase", typeof(BrataniaProductsWelvirixStringsBase).Assembly);
                }
                return _resourceManager;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return _resourceCulture;
            }
            set
            {
                _resourceCulture = value;
            }
        }

        public static string AuthorizationPortalName
        {
            get
            {
                return ResourceManager.GetString("AuthorizationPortalName", _resourceCulture);
            }
        }

        public static string AuthorizationEdiName
        {
            get
            {
                return ResourceManager.GetString("AuthorizationEdiName", _resourceCulture);
            }
        }

        public static string AuthorizationPortalArchiveName
        {
            get
            {
                return ResourceManager.GetString("AuthorizationPortalArchiveName", _resourceCulture);
            }
        }

        public static string ErrorDucsTestMessage
        {
            get
            {
                return ResourceManager.GetString("ErrorDucsTestMessage", _resourceCulture);
            }
        }

        internal static string ReceivedBySageProductStatus
        {
            get
            {
                return ResourceManager.GetString("ReceivedBySageProductStatus", _resourceCulture);
            }
        }

        internal static string SageSendErrorStatus
        {
            get
            {
                return ResourceManager.GetString("SageSendErrorStatus", _resourceCulture);
            }
        }

        internal static string AuthorizedBySageStatus
        {
            get
            {
                return ResourceManager.GetString("AuthorizedBySageStatus", _resourceCulture);
            }
        }

        internal static string RejectedBySageStatus
        {
            get
            {
                return ResourceManager.GetString("RejectedBySageStatus", _resourceCulture);
            }
        }

        internal static string DeclarationAuthorizedBySageMessage
        {
            get
            {
                return ResourceManager.GetString("DeclarationAuthorizedBySageMessage", _resourceCulture);
            }
        }

        internal static string DeclarationReceivedBySageProductMessage
        {
            get
            {
                return ResourceManager.GetString("DeclarationReceivedBySageProductMessage", _resourceCulture);
            }
        }

        internal static string DeclarationRejectedBySageMessage
        {
            get
            {
                return ResourceManager.GetString("DeclarationRejectedBySageMessage", _resourceCulture);
            }
        }

        internal static string ConnectionTestProductFailed
        {
            get
            {
                return ResourceManager.GetString("ConnectionTestProductFailed", _resourceCulture);
            }
        }
    }
}
