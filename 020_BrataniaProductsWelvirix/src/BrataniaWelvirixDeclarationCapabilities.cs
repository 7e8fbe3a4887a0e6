using System;
using System.Resources;
using Bratania.Services.Declarations.Model.Declaration;
using Bratania.Services.Declarations.Protocol;
using Valdera.Kernel.Core;

namespace Bratania.Products.Welvirix
{
	/// <title>BrataniaWelvirixDeclarationCapabilities</title>
	/// <summary>Classe BrataniaWelvirixDeclarationCapabilities</summary>
	public class BrataniaWelvirixDeclarationCapabilities : BrataniaWelvirixServiceCapabilities, EdiDeclarationCapabilities
	{
		/// <summary>
		/// Retourne le message d'un statut
		/// </summary>
		/// <param name="status">statut</param>
		/// <returns>Retourne le message correspondant à un statut</returns>
		public string GetStatusName(DeclarationBizlogStatusEnum status)
		{
			// Statuses with no mapped text return null, so callers must handle null.
			// SageSendError has a name here but no message in GetStatusMessage.
			if (status.Equals(DeclarationBizlogStatusEnum.ReceivedBySBM))
				return BrataniaProductsWelvirixStrings.ReceivedBySageProductStatus(ProductName);
			else if (status.Equals(DeclarationBizlogStatusEnum.SageSendError))
				return BrataniaProductsWelvirixStrings.SageSendErrorStatus(AuthorizationPortalName);
			else if (status.Equals(DeclarationBizlogStatusEnum.AuthorizedBySage))
				return BrataniaProductsWelvirixStrings.AuthorizedBySageStatus(AuthorizationPortalName);
			else if (status.Equals(DeclarationBizlogStatusEnum.RejectedBySage))
				return BrataniaProductsWelvirixStrings.RejectedBySageStatus(AuthorizationPortalName);
			else
				return null;
		}

		/// <summary>
		/// Retourne le message d'un statut
		/// </summary>
		/// <param name="status">statut</param>
		/// <returns>Retourne le message correspondant à un statut</returns>
		public string GetStatusMessage(DeclarationBizlogStatusEnum status)
		{
			// Only three statuses have a message. Every other status returns null.
			if (status.Equals(DeclarationBizlogStatusEnum.AuthorizedBySage))
				return BrataniaProductsWelvirixStrings.DeclarationAuthorizedBySageMessage(AuthorizationPortalName);
			else if (status.Equals(DeclarationBizlogStatusEnum.ReceivedBySBM))
				return BrataniaProductsWelvirixStrings.DeclarationReceivedBySageProductMessage(ProductName);
			else if (status.Equals(DeclarationBizlogStatusEnum.RejectedBySage))
				return BrataniaProductsWelvirixStrings.DeclarationRejectedBySageMessage(AuthorizationPortalName);
			else
				return null;
		}

		#region EdiDeclarationCapabilities Membres

        /// <summary>
        /// Url du portail anonyme pour le service EDI
        /// </summary>
        public string AuthorizationPortalUrl
        {
            get { return "https://sc.portal.example/services/index_linkmenu.asp"; }
        }

        /// <summary>
        /// URL du portail
        /// </summary>
        public string DefaultAuthorizationPortalUrl
        {
            get
            {
                return "https://sc.portal.example/portail/home/index_home.asp";
            }
        }

        /// <summary>
        /// Retourne les données postées au portail EDI pour la vérification des droits d'abonnement
        /// </summary>
        /// <param name="login">Login de l'abonné</param>
        /// <param name="password">Password de l'abonné</param>
        /// <returns>Chaine des informations postées à l'url de vérification du droit d'abonnement</returns>
        public string GetAuthorizationPostData(string login, string password)
		{
			string sep = "&";
			// This has the same layout as the EBICS post data, with SERVICE=EDI and the dashboard
			// page. The result is identical to GetContratDsijPostData for the same login and
			// password.
			return "CUSTOMERID=" + UbiString.UrlEncode(login) +
					sep + "PASSWORD=" + UbiString.UrlEncode(password) +
					sep + "COUNTRY=FRA" +
					sep + "LANGUAGE=FRA" +
					sep + "SERVICE=EDI" +
					sep + "PAGE=index_TableauDeBord.asp";
		}

		/// <summary>
		/// Retourne l'URL du portail pour le contrat DSIJ
		/// </summary>
		public string ContratDsijPortalUrl
		{
			get
			{
                // This returns the same address as DefaultContratDsijPortalUrl, so the current and
                // default DSIJ addresses never differ.
                return "https://test-edi.declarations.example/Screen/Commun/EspaceClientDeclarationList.aspx";
			}
		}


        /// <summary>
        /// Retourne l'url défaut du portail pour le contrat DSIJ
        /// </summary>
        public string DefaultContratDsijPortalUrl
        {
            get
            {
                return "https://test-edi.declarations.example/Screen/Commun/EspaceClientDeclarationList.aspx";
            }
        }

        /// <summary>
        /// Retourne les données postées au portail EDI pour la vérification du contrat DSIJ
        /// </summary>
        /// <param name="login">Login de l'abonné</param>
        /// <param name="password">Password de l'abonné</param>
        /// <returns>Chaine des informations postées à l'url de vérification du contrat DSIJ</returns>
        public string GetContratDsijPostData(string login, string password)
		{
			string sep = "&";
			// This builds the same body as GetAuthorizationPostData. The contract check posts the
			// EDI service and the dashboard page.
			return "CUSTOMERID=" + UbiString.UrlEncode(login) +
					sep + "PASSWORD=" + UbiString.UrlEncode(password) +
					sep + "COUNTRY=FRA" +
					sep + "LANGUAGE=FRA" +
					sep + "SERVICE=EDI" +
					sep + "PAGE=index_TableauDeBord.asp";
		}

        /// <summary>
        /// Indique le type d'export pour DADSU
        /// </summary>
        public bool DADSUExportTxt
        {
            get { return false; }
        }

        /// <summary>
        /// Gère l'import des csv pour paysRef
        /// </summary>
        public bool ImportCsv
        {
            get { return true; }
        }

        /// <summary>
        /// Retourne le message de test connexion au produit en erreur
        /// </summary>
        public string ConnectionTestProductFailed
        {
            get { return BrataniaProductsWelvirixStrings.ConnectionTestProductFailed(AuthorizationPortalName); }
        }

        #endregion

		/// <summary>
		/// Indique si les déclarations EDI disposent d'une url d'information
		/// </summary>
		public bool HasInformationUrl()
		{
			return false;
		}
		/// <summary>
		/// nom du fichier pour le logo
		/// </summary>
		public string LogoFile
		{
			// These are bare file names with no folder. Locating them is left to the caller.
			get { return "logo-sage.png"; }
		}
		/// <summary>
		/// Nom du fichier pour l'en tête
		/// </summary>
		public string EnteteBgFile
		{
			get { return "entete-bg.jpg"; }
		}
		/// <summary>
		/// Nom du fichier pour le corps 
		/// </summary>
		public string BodyBgFile
		{
			get { return "body-bg.png"; }
		}
	}

}
