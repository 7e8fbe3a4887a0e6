/*
 * Exposes the product's texts as static properties, each looked up by key in an embedded resource
 * set through one lazily created ResourceManager. Public properties give finished texts; internal
 * ones give templates with a placeholder that the derived class fills in. Each property read does
 * a new lookup, in the current UI culture.
 */
namespace Bratania.Products.Welvirix
{
    /// <summary>
    /// Texts of the Welvirix product, read from the embedded resources
    /// "Bratania.Products.Welvirix.BrataniaProductsWelvirixStringsBase".
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class BrataniaProductsWelvirixStringsBase
    {
        /// <summary>
        /// Cached manager, null until the first read of ResourceManager and then reused for all
        /// lookups.
        /// </summary>
        private static global::System.Resources.ResourceManager _resourceManager;

        /// <summary>
        /// With an internal constructor, code outside this assembly can't create instances, so the
        /// class is used through its static members.
        /// </summary>
        internal BrataniaProductsWelvirixStringsBase()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(_resourceManager, null)) {
                    // The base name must match the embedded resource's full name in this assembly,
                    // or each GetString throws MissingManifestResourceException.
                    _resourceManager = new global::System.Resources.ResourceManager("Bratania.Products.Welvirix.BrataniaProductsWelvirixStringsBase", typeof(BrataniaProductsWelvirixStringsBase).Assembly);
                }
                return _resourceManager;
            }
        }

        public static string AuthorizationPortalName
        {
            get
            {
                // GetString uses the current UI culture, falls back to the neutral resources, and
                // returns null when the key is absent.
                return ResourceManager.GetString("AuthorizationPortalName");
            }
        }

        public static string AuthorizationEdiName
        {
            get
            {
                return ResourceManager.GetString("AuthorizationEdiName");
            }
        }

        public static string AuthorizationPortalArchiveName
        {
            get
            {
                return ResourceManager.GetString("AuthorizationPortalArchiveName");
            }
        }

        public static string ErrorDucsTestMessage
        {
            get
            {
                return ResourceManager.GetString("ErrorDucsTestMessage");
            }
        }

        /// <summary>
        /// Raw template with a placeholder; callers format it through the derived class rather than
        /// showing it as it is.
        /// </summary>
        internal static string ReceivedBySageProductStatus
        {
            get
            {
                return ResourceManager.GetString("ReceivedBySageProductStatus");
            }
        }

        internal static string SageSendErrorStatus
        {
            get
            {
                return ResourceManager.GetString("SageSendErrorStatus");
            }
        }

        internal static string AuthorizedBySageStatus
        {
            get
            {
                return ResourceManager.GetString("AuthorizedBySageStatus");
            }
        }

        internal static string RejectedBySageStatus
        {
            get
            {
                return ResourceManager.GetString("RejectedBySageStatus");
            }
        }

        internal static string DeclarationAuthorizedBySageMessage
        {
            get
            {
                return ResourceManager.GetString("DeclarationAuthorizedBySageMessage");
            }
        }

        internal static string DeclarationReceivedBySageProductMessage
        {
            get
            {
                return ResourceManager.GetString("DeclarationReceivedBySageProductMessage");
            }
        }

        internal static string DeclarationRejectedBySageMessage
        {
            get
            {
                return ResourceManager.GetString("DeclarationRejectedBySageMessage");
            }
        }

        internal static string ConnectionTestProductFailed
        {
            get
            {
                return ResourceManager.GetString("ConnectionTestProductFailed");
            }
        }
    }
}
