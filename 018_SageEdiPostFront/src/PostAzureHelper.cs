/*
 * Sends a declaration to the EDI portal in four steps driven by Post: OAuth sign-in through the
 * manager's OAuthHelper, a request for an upload location, an Azure blob upload of the declaration
 * text, and a POST of its JSON metadata. Post stores the flux type in _typeFlux, which the private
 * helpers then read to build their request bodies and URLs, so they must only run inside a call to
 * Post. Every step reports failure by writing a French user message to the manager's
 * LastErrorMessage and the cause to LastException, and returning null, false or an empty string.
 * Production on the manager chooses between the live and test deposit hosts.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Microsoft.WindowsAzure.Storage.Auth;
using Newtonsoft.Json;
using Sage.Edi.Declarations.Data.Common;
using Sage.Edi.Declarations.Data.Interface;
using Microsoft.WindowsAzure.Storage.Blob;
using SageID.OAuthClientLibrary.Interfaces.Exceptions;

namespace Sage.EdiPostFront
{
    /// <summary>
    /// Upload Declaration to Azure
    /// </summary>
    public class PostAzureHelper
    {
        /// <summary>
        /// Prefix joined to the OAuth access token; GetPathDeclaration puts it inside the JSON
        /// credential, SendRequestRessource uses it as the Authorization header value.
        /// </summary>
        private const string BearerPrefix = "Bearer ";
        /// <summary>
        /// The {0} placeholder in the URL messages receives scheme plus "://" plus host of the
        /// failing URL, with path and trailing slash dropped.
        /// </summary>
        private const string ErrorMessageAskingUrl = "Erreur de communication : veuillez vérifier votre accès à l’url \r\n {0}.";
        private const string ErrorMessageUploading = "Erreur lors du dépôt de la déclaration sur notre site. L'url {0} \r\n est peut-être indisponible, veuillez réessayez plus tard.";
        private const string ErrorMessageSending = "Erreur de transmission : veuillez vérifier votre accès à l’url \r\n {0}.";
        private const string ErrorMessageMailMissing = "Le mail doit être renseigné dans le logiciel";
        private const string ErrorMessageSerialNumberMissing = "Le numéro de série doit être renseigné dans le logiciel";
        private const string ErrorMessageCustomerCodeMissing = "Suivi des envois impossible : code client non renseigné dans votre application Orbis";
        private const string ErrorMessageNotAuthenticated = "Vous n'êtes pas authentifié. Votre déclaration n'a pas pu être postée.";
        private const string ErrorMessageServerUnavailable = "Service actuellement indisponible : merci de vous connecter ultérieurement. Veuillez nous excuser pour la gêne occasionnée.";
        private const string ErrorMessageCantPost = "Impossible de poster la déclaration";
        private const string ErrorMessageDeclarationSend = "Attention, votre déclaration n’a pas été émise car vous n’êtes pas authentifié sur le service Orbis EDI.\n\nPour émettre votre déclaration, vous devez être authentifié :\n\n1. Vous avez un compte Orbis ID ? Connectez-vous sur la page suivante. \n\n2. Vous ne possédez pas de compte Orbis ID : sur la page suivante, cliquez sur le lien 'Inscrivez-vous' et laissez vous guider.";
        private const string MessageServerName = "Orbis EDI Déclaratif";

        private EdiPostFrontManager _manager;
        /// <summary>
        /// Set at the start of each Post and read by GetPathDeclaration and SendRequestRessource;
        /// the field is shared, so overlapping Post calls on one instance would use the type of the
        /// latest call.
        /// </summary>
        private TypeFlux _typeFlux;

        /// <summary>
        /// Base address with a trailing slash, so relative paths such as "api/EdiAuthorizations"
        /// are appended directly.
        /// </summary>
        private string UrlPost => _manager.Production ? "https://depot-edi.example/" : "https://depot-test-edi.example/";

        public PostAzureHelper(EdiPostFrontManager manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// Post EdiAuthToken to EdiPostFront
        /// </summary>
        private string GetPathDeclaration()
        {
            // Returns the upload location for the declaration, or null after setting the manager's
            // error fields. The credential goes in a Basic Authorization header whose value is the
            // Base64 of the JSON credential object rather than a user and password pair.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(UrlPost + "api/EdiAuthorizations");
            request.Proxy = _manager.Proxy;

            // TokenSSO carries the Bearer prefix inside the JSON, so the server receives "Bearer
            // <token>" encoded within the Basic header.
            var ediAuthorizationCredential = new EdiAuthorizationCredential
            {
                TokenSSO = BearerPrefix + _manager.OAuthHelper.AccessToken,
                TypeFlux = _typeFlux,
                CodeOctave = _manager.CustomerCode
            };

            string ediAuthToken = JsonConvert.SerializeObject(ediAuthorizationCredential);

            request.Method = "GET";
            request.ContentType = "application/json";
            request.Accept = "application/json";
            request.Headers.Add("Authorization", string.Format("{0} {1}", "Basic",
                System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ediAuthToken))));

            try
            {
                // 100000 ms, that is 100 seconds, covers getting the response.
                request.Timeout = 100000;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (StreamReader sr = new StreamReader(stream))
                {
                    // Only DeclarationPath from the EdiAuthorization response is kept; Post passes
                    // it straight to UploadBlob as the blob URI.
                    return JsonConvert.DeserializeObject<EdiAuthorization>(sr.ReadToEnd()).DeclarationPath;
                }
            }
            catch (WebException e)
            {
                _manager.LastException = e;
                // With no response, as on a timeout or DNS failure, Stream.Null makes ReadToEnd
                // return an empty string, Json.NET returns null for it, and the generic host
                // message is used. A body that is not JSON throws here instead, and Post's own
                // catch then reports it.
                using (StreamReader sr = new StreamReader(e.Response?.GetResponseStream() ?? Stream.Null))
                {
                    // Anonymous template that tells Json.NET to read only a top-level "Message"
                    // property from the error body.
                    var guardian = new
                    {
                        Message = string.Empty
                    };
                    var result = JsonConvert.DeserializeAnonymousType(sr.ReadToEnd(), guardian);
                    if (result != null && !string.IsNullOrEmpty(result.Message))
                    {
                        _manager.LastErrorMessage = result.Message;
                    }
                    else
                    {
                        Uri uri = new Uri(UrlPost);
                        string hostName = uri.Scheme + Uri.SchemeDelimiter + uri.Host;
                        _manager.LastErrorMessage = string.Format(ErrorMessageAskingUrl, hostName);
                    }
                    return null;
                }
            }
            catch (Exception e)
            {
                // Non-HTTP failures, such as a bad JSON body on success, always get the generic
                // host message.
                Uri uri = new Uri(UrlPost);
                string hostName = uri.Scheme + Uri.SchemeDelimiter + uri.Host;
                _manager.LastErrorMessage = string.Format(ErrorMessageAskingUrl, hostName);
                _manager.LastException = e;
                return null;
            }
        }

        /// <summary>
        /// Upload Data
        /// </summary>
        /// <param name="urlUpload">Azure url upload</param>
        /// <param name="Data">Declaration</param>
        /// <returns>Return true if block blob are uploaded</returns>
        private bool UploadBlob(string urlUpload, string Data)
        {
            try
            {
                // An empty URL returns false without setting any error message; callers rely on
                // GetPathDeclaration having already set one in that case.
                if (!string.IsNullOrEmpty(urlUpload))
                {
                    CloudBlockBlob cloudBlockBlob = new CloudBlockBlob(new Uri(urlUpload));
                    if (cloudBlockBlob != null)
                    {
                        // UploadText sends the whole string as the blob content; the URI alone
                        // must authorise the write, since no storage credentials are passed.
                        cloudBlockBlob.UploadText(Data);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                // The message names the blob host taken from the upload URL, not the deposit host.
                Uri uri = new Uri(urlUpload);
                string hostName = uri.Scheme + Uri.SchemeDelimiter + uri.Host;
                _manager.LastErrorMessage = string.Format(ErrorMessageUploading, hostName);
                _manager.LastException = e;
                return false;
            }

            return false;
        }

        /// <summary>
        /// Rest post method
        /// </summary>
        /// <param name="message">JSON metadata of the declaration</param>
        /// <returns>the sending id, or null on failure</returns>
        private string SendRequestRessource(string message)
        {
            try
            {
                // The resource path is the flux type name plus "s"; for a value named CT the
                // request goes to "odata/CTs".
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(UrlPost + "odata/" + _typeFlux.ToString() + "s");
                request.Proxy = _manager.Proxy;
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Accept = "application/json";
                request.Headers.Add("Authorization", BearerPrefix + _manager.OAuthHelper.AccessToken);

                // Append the UTF-8 bytes to a buffer
                byte[] bytes = Encoding.UTF8.GetBytes(message);
                // ContentLength must be set before GetRequestStream is called; it is the UTF-8
                // byte count, which for non-ASCII text is larger than message.Length.
                request.ContentLength = bytes.GetLength(0);

                // Send the request.
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.GetLength(0));
                    requestStream.Close();
                }

                // get response
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    string content;
                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        content = streamReader.ReadToEnd();
                        streamReader.Close();
                    }
                    request.Abort();
                    response.Close();

                    // An empty body or a null deserialisation result falls through to return null
                    // with no error message set, so Post's caller then sees a null id and an empty
                    // LastErrorMessage.
                    if (!string.IsNullOrEmpty(content))
                    {
                        var result = JsonConvert.DeserializeObject<EdiPostResult>(content);
                        if (result != null)
                        {
                            // IdEnvoi from EdiPostResult is returned as its string form and
                            // becomes Post's result.
                            return result.IdEnvoi.ToString();
                        }
                    }
                }
            }
            catch (WebException e)
            {
                using (StreamReader sr = new StreamReader(e.Response?.GetResponseStream() ?? Stream.Null))
                {
                    // Error bodies are read in the form {"Error":{"Message":...}}, unlike
                    // GetPathDeclaration's top-level Message.
                    var guardian = new { Error = new { Message = string.Empty } };
                    var result = JsonConvert.DeserializeAnonymousType(sr.ReadToEnd(), guardian);
                    if (result != null && result.Error != null && !string.IsNullOrEmpty(result.Error.Message))
                    {
                        _manager.LastErrorMessage = result.Error.Message;
                    }
                    else
                    {
                        Uri uri = new Uri(UrlPost);
                        string hostName = uri.Scheme + Uri.SchemeDelimiter + uri.Host;
                        _manager.LastErrorMessage = string.Format(ErrorMessageSending, hostName);
                    }
                    _manager.LastException = e;
                }
            }
            catch (Exception e)
            {
                Uri uri = new Uri(UrlPost);
                string hostName = uri.Scheme + Uri.SchemeDelimiter + uri.Host;
                _manager.LastErrorMessage = string.Format(ErrorMessageSending, hostName);
                _manager.LastException = e;
            }

            return null;
        }

        /// <summary>
        /// Send data on EDI Portal.
        /// </summary>
        /// <param name="type">CT, AVN</param>
        /// <param name="fluxMetaData">metadata (FileName, TypeFlux, Code Octave...)</param>
        /// <param name="flux">file to transfer (string)</param>
        /// <returns>the sending id, empty or null on failure</returns>
        public string Post(TypeFlux type, IFlux fluxMetaData, string flux)
        {
            // Error state is reset first so that any value left after Post returns comes from this
            // call.
            _manager.LastException = null;
            _manager.LastErrorMessage = string.Empty;
            _typeFlux = type;
            // Early exits return this empty string; only a failed SendRequestRessource returns
            // null.
            string id = string.Empty;

            try
            {
                // Check CustomerCode
                if (string.IsNullOrEmpty(_manager.CustomerCode))
                {
                    // The check runs before sign-in, so a missing customer code never opens a
                    // login window.
                    _manager.LastErrorMessage = ErrorMessageCustomerCodeMissing;
                    return id;
                }
            
                //Connect with OAuth
                _manager.OAuthHelper.Connect(true);

                //Check error
                if (_manager.LastException != null || string.IsNullOrEmpty(_manager.OAuthHelper.AccessToken))
                {
                    // A WebException or OAuthWebException inside LastException means the service
                    // could not be reached; any other failure, or a null LastException with an
                    // empty token as after an unregistered user, is reported as not authenticated.
                    _manager.LastErrorMessage = _manager?.LastException?.InnerException is WebException || _manager?.LastException?.InnerException is OAuthWebException ? ErrorMessageServerUnavailable : ErrorMessageNotAuthenticated;
                    return id;
                }

                //Get the declaration path
                string declarationPath = GetPathDeclaration();
                // GetPathDeclaration has already set the error fields when it returns null.
                if (string.IsNullOrEmpty(declarationPath))
                {
                    return id;
                }

                //Upload file
                if (!UploadBlob(declarationPath, flux))
                {
                    return id;
                }

                //Set url for fluxMetaData.DeclarationLocation
                fluxMetaData.DeclarationLocation = declarationPath;

                //Rest Send declaration
                string fluxToSend = JsonConvert.SerializeObject(fluxMetaData);
                id = SendRequestRessource(fluxToSend);
                return id;
            }
            catch (Exception e)
            {
                // Any exception not handled in the steps, including ones thrown from their own
                // catch blocks, replaces the message with ErrorMessageCantPost.
                _manager.LastErrorMessage = ErrorMessageCantPost;
                _manager.LastException = e;
                return id;
            }
        }
    }
}
