/*
 * Handles HTTP exchanges with the Sage EDI front server and blob storage: asking for a declaration
 * path, checking whether a flux may be sent, uploading a blob and posting a declaration. Each
 * request is built against UrlPost with an Authorization header chosen by the manager's
 * AuthorisationType. The private request methods read the flux type from the _typeFlux field, so
 * IsAuthorized stores it before calling them. Failures are mostly not thrown: they set the
 * manager's LastErrorMessage and LastException and return null or false, so callers must check
 * those properties. The Online variants wrap the same calls in EdiPostFrontManagerOnlineContext to
 * force OnLine to true for one call.
 */
using Azure;
using Azure.Storage.Blobs;
using Newtonsoft.Json;
using Sage.Edi.Declarations.Data.Common;
using Sage.Edi.Declarations.Data.Interface;
using Sage.EdiPostFront.ComModels;
using SageID.OAuthClientLibrary.Interfaces.Exceptions;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Sage.EdiPostFront
{
    public partial class PostAzureHelper 
    {
        /// <summary>
        /// Messages with a {0} placeholder are filled with only the scheme and host of the server
        /// address, so the path is never shown to the user.
        /// </summary>
        private const string ErrorMessageAskingUrl = "Erreur de communication : veuillez vérifier votre accès à l’url \r\n {0}.";
        private const string ErrorMessageUploading = "Erreur lors du dépôt de la déclaration sur notre site. L'url {0} \r\n est peut-être indisponible, veuillez réessayez plus tard.";
        private const string ErrorMessageSending = "Erreur de transmission : veuillez vérifier votre accès à l’url \r\n {0}.";
        private const string ErrorMessageMailMissing = "Le mail doit être renseigné dans le logiciel";
        private const string ErrorMessageSerialNumberMissing = "Le numéro de série doit être renseigné dans le logiciel";
        private const string ErrorMessageCustomerCodeMissing = "Suivi des envois impossible : code client non renseigné dans votre application Sage";
        private const string ErrorMessageNotAuthenticated = "Vous n'êtes pas authentifié. Votre déclaration n'a pas pu être postée.";
        private const string ErrorMessageNotAuthorized = "Service {0} : vous n'êtes pas authentifié. Demande d'autorisation rejetée.";
        private const string ErrorMessageServerUnavailable = "Service actuellement indisponible : merci de vous connecter ultérieurement. Veuillez nous excuser pour la gêne occasionnée.";
        private const string ErrorMessageCantPost = "Impossible de poster la déclaration";
        private const string ErrorMessageCantAuthorize = "Impossible d'obtenir l'autorisation";
        private const string ErrorMessageDeclarationSend = "Attention, votre déclaration n’a pas été émise car vous n’êtes pas authentifié sur le service Sage EDI.\n\nPour émettre votre déclaration, vous devez être authentifié :\n\n1. Vous avez un compte Sage ID ? Connectez-vous sur la page suivante. \n\n2. Vous ne possédez pas de compte Sage ID : sur la page suivante, cliquez sur le lien 'Inscrivez-vous' et laissez vous guider.";

        private const string MessageServerName = "Sage EDI Déclaratif";
        private EdiPostFrontManager _manager;
        private TypeFlux _typeFlux;

        /// <summary>
        /// A new EnvironmentConfigs is built on every read, so UrlPost always follows the manager's
        /// current Environement value.
        /// </summary>
        private EnvironmentConfigs _environnementConfigs => new EnvironmentConfigs(_manager.Environement, false);
        /// <summary>
        /// Relative paths are appended directly, as in UrlPost + "api/EdiAuthorizations", so this
        /// base value must end with its own slash for the request address to be well formed.
        /// </summary>
        private string UrlPost => _environnementConfigs.UrlEdiFront;

        public PostAzureHelper(EdiPostFrontManager manager)
        {
            _manager = manager;
        }

        /// <summary>
        ///  Récupération du le chemin de déclaration
        /// </summary>
        private string GetPathDeclaration()
        {
            // GET request whose JSON reply is read as an EdiAuthorization; only its
            // DeclarationPath is returned.
            var request = (HttpWebRequest)WebRequest.Create(UrlPost + "api/EdiAuthorizations");
            request.Proxy = _manager.Proxy;
            request.Method = "GET";
            request.ContentType = "application/json";
            request.Accept = "application/json";
            // The throw for an unsupported type sits outside the try block, so it reaches the
            // caller instead of being turned into an error message.
            switch (_manager.AuthorisationType)
            {
                case enAuthorisationType.SageIDOAUth:
                    // SageIDOAUth packs the bearer token, flux type and customer code into one
                    // JSON object, which is UTF-8 encoded, base64 encoded and sent behind the
                    // Basic prefix.
                    var dataString = JsonConvert.SerializeObject(new EdiAuthorizationCredential()
                    {
                        TokenSSO = SecurityConstants.BearerPrefix + _manager.OAuthHelper.AccessToken,
                        TypeFlux = _typeFlux,
                        CodeOctave = _manager.CustomerCode
                    });
                    var authResult = SecurityConstants.BasicPrefix + Convert.ToBase64String(Encoding.UTF8.GetBytes(dataString));
                    request.Headers.Add(HttpRequestHeader.Authorization, authResult);
                    break;
                case enAuthorisationType.CloudIDOAUthStd:
                case enAuthorisationType.CloudIDOAUthSage:
                    // Cloud ID types send the raw bearer token and pass the flux type in a
                    // separate header instead of inside a JSON credential.
                    request.Headers.Add(HttpRequestHeader.Authorization, SecurityConstants.BearerPrefix + _manager.OAuthHelper.AccessToken); 
                    request.Headers.Add("X-EDIAUTH-TYPEFLUX", _typeFlux.ToString());
                    // The customer header is only added when a code is present; an empty code
                    // sends no header at all.
                    if (!string.IsNullOrEmpty(_manager.CustomerCode))
                    {
                        request.Headers.Add("X-EDIAUTH-ASCUSTOMER", _manager.CustomerCode);
                    }
                    break;

                case enAuthorisationType.PlatformCertificate:
                    // The certificate type sends a JSON credential holding a freshly created
                    // certificate token, base64 encoded behind the Platform prefix.
                    CertificateAuthorizationCredential value = new CertificateAuthorizationCredential()
                    {
                        TypeFlux = _typeFlux,
                        TokenCertificate = _manager.PlatformCertificateHelper.CreateTokenCertificate()
                    };
                    request.Headers.Add(HttpRequestHeader.Authorization, SecurityConstants.PlatformPrefix + Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value))));
                    break;

                default:
                    throw new Exception("Type d'authorisation non géré par EdiPostFront");
            }
            try
            {
                // Timeout in milliseconds: 100000 is 100 seconds.
                request.Timeout = 100000;
                using (HttpWebResponse httpwebResponse = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream stream = httpwebResponse.GetResponseStream())
                    {
                        using (StreamReader streamReader = new StreamReader(stream))
                        {
                            var result = JsonConvert.DeserializeObject<EdiAuthorization>(streamReader.ReadToEnd());
                            return result.DeclarationPath;
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                _manager.LastException = ex;
                // No response means the server was never reached, for example a connection failure
                // or a timeout, so only the generic message naming the host can be given.
                if (ex.Response == null)
                {
                    var displayString = new Uri(UrlPost);
                    var serverPropertyValue = displayString.Scheme + Uri.SchemeDelimiter + displayString.Host;
                    _manager.LastErrorMessage = string.Format(ErrorMessageAskingUrl, serverPropertyValue);
                    return null;
                }
                // An HTTP error status, such as 401, arrives here as a WebException that carries
                // the server's reply body.
                using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                {
                    var errorString = reader.ReadToEnd();
                    // Template for DeserializeAnonymousType: a body like {"Message":"..."} is
                    // shown to the user as is, and any other shape falls back to the generic host
                    // message.
                    var anonymous = new { Message = string.Empty };
                    var errorMessage = JsonConvert.DeserializeAnonymousType(errorString, anonymous);
                    if (errorMessage != null && !string.IsNullOrEmpty(errorMessage.Message))
                    {
                        _manager.LastErrorMessage = errorMessage.Message;
                    }
                    else
                    {

                        var displayString = new Uri(UrlPost);
                        var serverPropertyValue = displayString.Scheme + Uri.SchemeDelimiter + displayString.Host;
                        _manager.LastErrorMessage = string.Format(ErrorMessageAskingUrl, serverPropertyValue);
                    }
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Covers failures after a successful status, such as a reply body that cannot be
                // read as an EdiAuthorization.
                var displayString = new Uri(UrlPost);
                var serverPropertyValue = displayString.Scheme + Uri.SchemeDelimiter + displayString.Host;
                _manager.LastErrorMessage = string.Format(ErrorMessageAskingUrl, serverPropertyValue);
                _manager.LastException = ex;
                return null;

            }
        }

        /// <summary>
        /// get isAuthorized
        /// </summary>
        private bool GetIsAuthorized()
        {

            var request = (HttpWebRequest)WebRequest.Create(UrlPost + "api/EdiAuthorizations/IsAuthorized");
            request.Proxy = _manager.Proxy;
            string authResult;
            // Header choice differs from GetPathDeclaration: here PlatformCertificate shares the
            // SageIDOAUth JSON Basic credential, and the Authorization header is only attached
            // after the switch.
            switch (_manager.AuthorisationType)
            {
                case enAuthorisationType.CloudIDOAUthStd:
                case enAuthorisationType.CloudIDOAUthSage:
                    authResult = SecurityConstants.BearerPrefix + _manager.OAuthHelper.AccessToken;
                    request.Headers.Add("X-EDIAUTH-TYPEFLUX", _typeFlux.ToString());
                    if (!string.IsNullOrEmpty(_manager.CustomerCode))
                    {
                        request.Headers.Add("X-EDIAUTH-ASCUSTOMER", _manager.CustomerCode);
                    }
                    break;
                case enAuthorisationType.SageIDOAUth:
                case enAuthorisationType.PlatformCertificate:
                    var dataString = JsonConvert.SerializeObject(new EdiAuthorizationCredential()
                    {
                        TokenSSO = SecurityConstants.BearerPrefix + _manager.OAuthHelper.AccessToken,
                        TypeFlux = _typeFlux,
                        CodeOctave = _manager.CustomerCode
                    });
                    authResult = SecurityConstants.BasicPrefix + Convert.ToBase64String(Encoding.UTF8.GetBytes(dataString));
                    break;
                default:
                    throw new Exception("Type d'authorisation non géré par EdiPostFront");
            }
            request.Method = "GET";
            request.ContentType = "application/json";
            request.Accept = "application/json";
            request.Headers.Add(HttpRequestHeader.Authorization, authResult);
            try
            {
                request.Timeout = 100000;
                using (HttpWebResponse httpwebResponse = (HttpWebResponse)request.GetResponse())
                {
                    // Error statuses throw into the catch below, so false from this line only
                    // comes from a success status other than 200 OK.
                    return httpwebResponse.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (WebException ex)
            {
                _manager.LastException = ex;
                if (ex.Response == null)
                {
                    var displayString = new Uri(UrlPost);
                    var serverPropertyValue = displayString.Scheme + Uri.SchemeDelimiter + displayString.Host;
                    _manager.LastErrorMessage = string.Format(ErrorMessageAskingUrl, serverPropertyValue);
                    return false;
                }
                // Same error-body handling as GetPathDeclaration: a non-empty Message from the
                // server wins over the generic text.
                using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                {
                    var errorString = reader.ReadToEnd();
                    var anonymous = new { Message = string.Empty };
                    var errorMessage = JsonConvert.DeserializeAnonymousType(errorString, anonymous);
                    if (errorMessage != null && !string.IsNullOrEmpty(errorMessage.Message))
                    {
                        _manager.LastErrorMessage = errorMessage.Message;
                    }
                    else
                    {

                        var displayString = new Uri(UrlPost);
                        var serverPropertyValue = displayString.Scheme + Uri.SchemeDelimiter + displayString.Host;
                        _manager.LastErrorMessage = string.Format(ErrorMessageAskingUrl, serverPropertyValue);
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                var displayString = new Uri(UrlPost);
                var serverPropertyValue = displayString.Scheme + Uri.SchemeDelimiter + displayString.Host;
                _manager.LastErrorMessage = string.Format(ErrorMessageAskingUrl, serverPropertyValue);
                _manager.LastException = ex;
                return false;
            }

        }

        /// <summary>
        /// Upload blob
        /// </summary>
        private bool UploadBlob(string urlUpload, string Data)
        {
            try
            {
                // A null or empty address returns false without setting any error message.
                if (!string.IsNullOrEmpty(urlUpload))
                {
                    // No credential object or options are passed; the address given is the only
                    // thing the client uses to reach the blob.
                    var blobclient = new BlobClient(new Uri(urlUpload), null);
                    if (blobclient != null)
                    {
                        blobclient.Upload(BinaryData.FromString(Data));
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, the error message names the host of the upload
                // address, not UrlPost.
                var displayString = new Uri(urlUpload);
                var serverPropertyValue = displayString.Scheme + Uri.SchemeDelimiter + displayString.Host;
                _manager.LastErrorMessage = string.Format(ErrorMessageUploading, serverPropertyValue);
                _manager.LastException = ex;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Poster la déclaration en requetant directement le server EDI
        /// </summary>
        private string SendRequestRessource(string message, bool accountant)
        {
            try
            {

                // Endpoint built from the flux type's enum name plus "s": for a TypeFlux member
                // named T, an accountant post goes to odata/AccTs, otherwise to odata/Ts.
                var endUrl = UrlPost + "odata/";
                if (accountant)
                {
                    endUrl +=  "Acc";    
                }
                endUrl +=  _typeFlux + "s";

                var request = (HttpWebRequest)WebRequest.Create(endUrl);
                request.Proxy = _manager.Proxy;
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Accept = "application/json";

                // All three OAuth types send a plain bearer token here, without the flux and
                // customer headers the authorization calls add.
                switch (_manager.AuthorisationType)
                {
                    case enAuthorisationType.SageIDOAUth:
                    case enAuthorisationType.CloudIDOAUthStd:
                    case enAuthorisationType.CloudIDOAUthSage:
                        request.Headers.Add("Authorization", SecurityConstants.BearerPrefix + _manager.OAuthHelper.AccessToken);
                        break;
                    case enAuthorisationType.PlatformCertificate:

                        CertificateAuthorizationCredential value = new CertificateAuthorizationCredential()
                        {
                            TypeFlux = _typeFlux,
                            TokenCertificate = _manager.PlatformCertificateHelper.CreateTokenCertificate()
                        };
                        request.Headers.Add("Authorization", SecurityConstants.PlatformPrefix + Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value))));
                        break;
                    default:
                        throw new Exception("Type d'authorisation non géré par EdiPostFront");
                }
                // ContentLength is the UTF-8 byte count, not the string length: "é" is one
                // character but two bytes, so using message.Length would truncate the body.
                var bytes = Encoding.UTF8.GetBytes(message);
                request.ContentLength = bytes.GetLength(0);
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.GetLength(0));
                    stream.Close();

                }
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    string result;
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (var streamReader = new StreamReader(stream))
                        {
                            result = streamReader.ReadToEnd();
                            streamReader.Close();
                            stream.Close();
                        }
                    }
                    // The request is aborted and the response closed once the body has been read
                    // in full.
                    request.Abort();
                    response.Close();
                    // Success yields the IdEnvoi value as text; an empty body or one that
                    // deserializes to null falls through to the final null with no error message
                    // set.
                    if (!string.IsNullOrEmpty(result))
                    {
                        var ediPostResult = JsonConvert.DeserializeObject<EdiPostResult>(result);
                        if (ediPostResult != null)
                        {
                            return ediPostResult.IdEnvoi.ToString();
                        }
                    }
                }
            }
            catch (WebException webException)
            {
                // Same split as in the other methods: with no response only the host can be
                // reported.
                if (webException.Response == null)
                {
                    var displayString = new Uri(UrlPost);
                    var serverPropertyValue = displayString.Scheme + Uri.SchemeDelimiter + displayString.Host;
                    _manager.LastErrorMessage = string.Format(ErrorMessageSending, serverPropertyValue);
                    _manager.LastException = webException;
                    return null;
                }
                using (var reader = new StreamReader(webException.Response.GetResponseStream()))
                {
                    var errorString = reader.ReadToEnd();
                    // The posting endpoint wraps its message one level deeper, as
                    // {"Error":{"Message":"..."}}, unlike the {"Message":"..."} read from the
                    // authorization endpoints.
                    var anonymous = new { Error = new { Message = string.Empty } };
                    var errorMessage = JsonConvert.DeserializeAnonymousType(errorString, anonymous);
                    if (errorMessage != null && errorMessage.Error != null && !string.IsNullOrEmpty(errorMessage.Error.Message))
                    {
                        _manager.LastErrorMessage = errorMessage.Error.Message;
                    }
                    else
                    {
                        var displayString = new Uri(UrlPost);
                        var serverPropertyValue = displayString.Scheme + Uri.SchemeDelimiter + displayString.Host;
                        _manager.LastErrorMessage = string.Format(ErrorMessageSending, serverPropertyValue);
                    }
                    _manager.LastException = webException;
                }
            }
            catch (Exception ex)
            {

                // Here the switch is inside the try, so an unsupported authorisation type also
                // ends up in this catch as a sending error instead of being thrown.
                var displayString = new Uri(UrlPost);
                var serverPropertyValue = displayString.Scheme + Uri.SchemeDelimiter + displayString.Host;
                _manager.LastErrorMessage = string.Format(ErrorMessageSending, serverPropertyValue);
                _manager.LastException = ex;
            }
            // Null is the failure signal; LastErrorMessage tells the caller why, except for the
            // empty-result case above.
            return null;
        }

        /// <summary>
        /// Envoi d'un flux au serveur Sage EDI
        /// </summary>
        public async Task<string> PostAsync(TypeFlux type, IFlux fluxMetaData, string flux)
        {
            // Runs the synchronous Post on a thread pool task; it uses the same _manager and
            // _typeFlux state as any other call on this instance.
            return await Task.Run<string>(()=>Post(type, fluxMetaData, flux));
        }

        /// <summary>
        /// Appel asynchone de l'envoi d'un flux au serveur Sage EDI, le resultat est retourné dans le delegué onCompleted
        /// </summary>
        public async Task PostAsync(TypeFlux type, IFlux fluxMetaData, string flux,Action<string> onCompleted)
        {
            // The callback gets the same string the awaitable overload returns, and is skipped if
            // null.
            string result = await PostAsync(type, fluxMetaData, flux); ;
            onCompleted?.Invoke(result);
        }

        /// <summary>
        /// "Poste une déclaration en ligne"
        /// </summary>
        public string PostOnline(TypeFlux type, IFlux fluxMetaData,string flux)
        {
            // The context restores the previous OnLine value when the block ends, even if Post
            // throws.
            using (var ctx = new EdiPostFrontManagerOnlineContext(_manager, true))
            {
                return Post(type, fluxMetaData, flux);
            }
        }

        /// <summary>
        /// Appel asynchone de IsAuthorized,
        /// </summary>
        public async Task IsAuthorizedAsync(TypeFlux type, Action<bool> onCompleted)
        {
            // The callback receives the same result as the awaitable overload and is skipped if
            // null.
            bool ret = await IsAuthorizedAsync(type);
            onCompleted?.Invoke(ret);
        }


        /// <summary>
        ///  "Appel de IsAuthorized relativement à un flux en mode asynchrone",
        /// </summary>
        public async Task<bool> IsAuthorizedAsync(TypeFlux type)
        {
            // Runs the synchronous IsAuthorized on a thread pool task.
            return await Task.Run(() => {
                return IsAuthorized(type);
            });
        }
        /// <summary>
        /// Test d'accès à la fonction d'envoi d'un flux
        /// </summary>
        public bool IsAuthorized(TypeFlux type)
        {
            // Previous errors are cleared first, so an exception found after Connect belongs to
            // this call only.
            _manager.LastException = null;
            _manager.LastErrorMessage = string.Empty;
            // Stored for GetIsAuthorized, which sends it in the request headers or credential.
            _typeFlux = type;
            try
            {   
                // Connect(true) runs only when the manager is not online; in online mode the
                // current access token is used as is.
                if (!_manager.OnLine) // envoi asynchrone
                    _manager.OAuthHelper.Connect(true);
                // A missing customer code stops the check before any request is sent.
                if (string.IsNullOrEmpty(_manager.CustomerCode))
                {
                    _manager.LastErrorMessage = ErrorMessageCustomerCodeMissing;
                    return false;
                }
                if (_manager.LastException != null || string.IsNullOrEmpty(_manager.OAuthHelper.AccessToken))
                {
                    // If the recorded exception wraps a WebException or OAuthWebException the
                    // server is reported unavailable; otherwise, including the case of no
                    // exception but an empty token, the not-authorized message is formatted with
                    // the flux type name.
                    _manager.LastErrorMessage = ((_manager.LastException?.InnerException is WebException) || (_manager.LastException?.InnerException is OAuthWebException)) ? ErrorMessageServerUnavailable : string.Format(ErrorMessageNotAuthorized, type.ToString());
                    return false;
                }
                // GetIsAuthorized sets its own error message and exception when it returns false.
                return GetIsAuthorized(); 
            }
            catch (Exception ex)
            {
                _manager.LastErrorMessage = ErrorMessageCantAuthorize;
                _manager.LastException = ex;
            }
            return false;
        }

        /// <summary>
        /// Intérroger le serveur pour savoir si le flux peut être envoyé à CFI en mode online
        /// </summary>
        public bool IsAuthorizedOnline(TypeFlux type)
        {
            // Same pattern as PostOnline: OnLine is forced to true for this check and restored
            // afterwards.
            using (var ctx = new EdiPostFrontManagerOnlineContext(_manager, true))
            {
                return IsAuthorized(type);
            }
        }

    }
}
