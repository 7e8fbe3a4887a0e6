using Newtonsoft.Json;
using Sage.Edi.Declarations.Data.Common;
using Sage.Edi.Declarations.Data.Interface;
using SageID.OAuthClientLibrary.Interfaces.Exceptions;
using System;
using System.Net;

namespace Sage.EdiPostFront
{
    public partial class PostAzureHelper
    {
        /// <summary>
        /// Envoi d'un flux au serveur Sage EDI : demande d'un emplacement, dépôt du fichier puis
        /// enregistrement de ses métadonnées.
        /// </summary>
        /// <param name="type">CT, AVN</param>
        /// <param name="fluxMetaData">metadata (FileName, TypeFlux, Code Octave...)</param>
        /// <param name="flux">file to transfer (string)</param>
        /// <param name="accountant">posts to the accountant's resource (odata/Acc{type}s)</param>
        /// <returns>the sending id, empty or null on failure</returns>
        public string Post(TypeFlux type, IFlux fluxMetaData, string flux, bool accountant = false)
        {
            _manager.LastException = null;
            _manager.LastErrorMessage = string.Empty;
            _typeFlux = type;
            string id = string.Empty;

            try
            {
                // Check CustomerCode
                if (string.IsNullOrEmpty(_manager.CustomerCode))
                {
                    _manager.LastErrorMessage = ErrorMessageCustomerCodeMissing;
                    return id;
                }

                //Connect with OAuth, unless online
                if (!_manager.OnLine)
                    _manager.OAuthHelper.Connect(true);

                //Check error
                if (_manager.LastException != null || string.IsNullOrEmpty(_manager.OAuthHelper.AccessToken))
                {
                    _manager.LastErrorMessage = _manager.LastException?.InnerException is WebException || _manager.LastException?.InnerException is OAuthWebException ? ErrorMessageServerUnavailable : ErrorMessageNotAuthenticated;
                    return id;
                }

                //Get the declaration path
                string declarationPath = GetPathDeclaration();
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
                id = SendRequestRessource(fluxToSend, accountant);
                return id;
            }
            catch (Exception e)
            {
                _manager.LastErrorMessage = ErrorMessageCantPost;
                _manager.LastException = e;
                return id;
            }
        }
    }
}
