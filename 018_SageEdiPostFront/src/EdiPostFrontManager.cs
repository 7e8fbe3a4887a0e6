using System;
using System.Net;

namespace Sage.EdiPostFront
{
    /// <summary>
    /// « EDI Postfront » is the component charged with connecting the declarative software to the EDI
    /// Service Portal to upload and transfer the declaration to its destination.
    /// </summary>
    public class EdiPostFrontManager
    {
        private OAuthHelper _oAuthHelper;
        private PostAzureHelper _postAzureHelper;
        private IWebProxy _proxy;

        /// <summary>
        /// Gets or sets if production environment is set.
        /// </summary>
        public bool Production { get; set; }

        /// <summary>
        /// Gets or sets last exception.
        /// </summary>
        public Exception LastException { get; set; }

        /// <summary>
        /// Gets or sets error message for user.
        /// </summary>
        public string LastErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets customer code.
        /// </summary>
        public string CustomerCode { get; set; }

        /// <summary>
        /// Gets or sets Proxy.
        /// </summary>
        public IWebProxy Proxy
        {
            // Falls back to the system proxy when none was set, so callers normally get a non-null
            // value; assigning null restores the fallback.
            get { return _proxy ?? WebRequest.GetSystemWebProxy(); }
            set { _proxy = value; }
        }

        /// <summary>
        /// Initializes the context for postfront call.
        /// </summary>
        /// <param name="production">true or false</param>
        /// <param name="scope">The scope SageID will use for accessing the resource.</param>
        /// <param name="clientId">client id used for the OAuth authorisation</param>
        /// <param name="customerCode">Octave number</param>
        public EdiPostFrontManager(bool production, string scope, string clientId, string customerCode)
        {
            Production = production;
            // Scope and ClientId are set through the lazily created OAuthHelper, so the helper
            // exists from construction and later sign-ins use these values.
            OAuthHelper.Scope =scope;
            OAuthHelper.ClientId = clientId;
            CustomerCode = customerCode;
        }

        /// <summary>
        /// Gets OAuth helper.
        /// </summary>
        public OAuthHelper OAuthHelper
        {
            get
            {
                if (_oAuthHelper == null)
                {
                    // Created once and shared: PostAzureHelper reads the access token from this
                    // same instance, so a second instance would not see it.
                    _oAuthHelper = new OAuthHelper(this);
                }

                return _oAuthHelper;
            }
        }

        /// <summary>
        /// Gets Azure helper
        /// </summary>
        public PostAzureHelper PostAzureHelper
        {
            get
            {
                if (_postAzureHelper == null)
                {
                    _postAzureHelper = new PostAzureHelper(this);
                }

                return _postAzureHelper;
            }
        }
    }
}
