using System.Drawing;
using System.Resources;
using Bratania.Products.Welvirix.Properties;
using Bratania.Services.BankEbics.Model.Bank;
using Bratania.Services.BankEbics.Protocol;
using Bratania.Shell.Bizlog.Main;
using Bratania.Shell.Model.EvleRa;
using Microsoft.Win32;
using Valdera.Kernel.Core;

namespace Bratania.Products.Welvirix
{
	/// <title>BrataniaWelvirixBankEbicsCapabilities</title>
	/// <summary>Classe BrataniaWelvirixBankEbicsCapabilities</summary>
	public class BrataniaWelvirixBankEbicsCapabilities : BrataniaWelvirixServiceCapabilities, BkEBankEbicsCapabilities
	{
		/// <summary>
		/// Held in memory only. Nothing in this class reads it, so it holds whatever the host last
		/// assigned, or null.
		/// </summary>
		private EbicsRights _droitAbonnement;
		#region BkEBankEbicsCapabilities Membres

		/// <summary>
		/// Url du portail anonyme pour le service Ebics
		/// </summary>
		public string AuthorizationBankEbicsPortalUrl
		{
			get
			{
                return "https://sc.portal.example/services/index_linkmenu.asp";
			}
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
		/// Vérifie si le service dispose d'une url d'information
		/// </summary>
		/// <returns>true si oui false sinon</returns>
		public bool HasInformationUrl()
		{
			return false;
		}

		/// <summary>
		/// Retourne ou fixe les droits d'abonnement actuel 
		/// </summary>
		public EbicsRights DroitAbonnement
		{
			get { return _droitAbonnement; }
			set { _droitAbonnement=value; }
		}

		/// <summary>
		/// Retourne les données postées au portail EBICS 
		/// pour la vérification des droits d'abonnement
		/// </summary>
		/// <param name="login">Login de l'abonné</param>
		/// <param name="password">Password de l'abonné</param>
		/// <returns>Chaine des informations postées à l'url de vérification du droit d'abonnement</returns>
		public string GetAuthorizationPostData(string login, string password)
		{
			// Fields are joined with "&" into a form-encoded body in a fixed order: CUSTOMERID,
			// PASSWORD, COUNTRY, LANGUAGE, SERVICE, PAGE. Only login and password are URL-encoded,
			// since the fixed values contain no characters that need encoding.
			string sep="&";
			return "CUSTOMERID="+UbiString.UrlEncode(login)+
					sep+"PASSWORD="+UbiString.UrlEncode(password)+
					sep+"COUNTRY=FRA"+
					sep+"LANGUAGE=FRA"+
					sep+"SERVICE=directDeclaration"+
					sep+"PAGE=index_TableauFluxEbics.asp";
		}

		/// <summary>
		/// Url du service web gérant la récupération des données
		/// pour le service Ebics
		/// </summary>
		public string DefaultEbicsServiceUrl
		{
			get
			{
				return "https://sc.portal.example/services/GetPortalServices3.asp";
			}
		}

		/// <summary>
		/// Retourne vrai si le cryptage est fait par une API
		/// </summary>
		public bool IsCryptoApi
		{
			get
			{
				return false;
			}
			set { }
		}

		/// <summary>
		/// Flag utilisé pour faire deux implémentations dans une seule dll
		/// </summary>
		public bool FichierTemoin
		{
			// Persisted in the preferences under the key "FichierTemoin". It reads as false when
			// the key is absent.
			get { return BrataniaPreferences.Settings.GetBooleanValue("FichierTemoin", false); }
			set { BrataniaPreferences.Settings.SetBooleanValue("FichierTemoin", value); }
		}


		/// <title>RdlcImageEntete</title>
		/// <summary>Retourne le nom de l'image à utiliser en-tête de ficher Rdlc</summary>
		public string RdlcImageEntete
		{
			get
			{
				return Resources.NomEbicsImageBandeau;
			}
		}

		/// <title>RdlcImageFiller</title>
		/// <summary>Retourne le nom de l'image à utiliser en-pied de ficher Rdlc</summary>
		public string RdlcImageFiller
		{
			get
			{
				return Resources.NomEbcisImageFiller;
			}
		}

		/// <title>RdlcImageLogo</title>
		/// <summary>Retourne l'image à utiliser en-tête de ficher Rdlc</summary>
		public string RdlcImageLogo
		{
			get
			{
				return Resources.NomEbicsImageLogo;
			}
		}

		private Color _rdlcCouleurTitre = Color.FromArgb(0, 127, 100);

		/// <title>RdlcCouleurTitre</title>
		/// <summary>Retourne le couleur à utiliser pour le titre dans le fichier Rdlc</summary>
		public object RdlcCouleurTitre
		{
			get
			{
				return _rdlcCouleurTitre;
			}
		}

		private Color _rdlcCouleurSousTitre = Color.FromArgb(0, 204, 0);

		/// <title>RdlcCouleurSousTitre</title>
		/// <summary>Retourne la couleur à utiliser pour le sous-titre dans le fichier Rdlc</summary>
		public object RdlcCouleurSousTitre
		{
			get
			{
				return _rdlcCouleurSousTitre;
			}
		}

		private Color _rdlcCouleurBkBandeau = Color.FromArgb(225, 225, 225);

		/// <title>RdlcCouleurBkBandeau</title>
		/// <summary>Retourne la couleur à utiliser pour le fond du bandeau dans le fichier Rdlc</summary>
		public object RdlcCouleurBkBandeau
		{
			get
			{
				return _rdlcCouleurBkBandeau;
			}
		}

		#endregion

		#region Propriétés foncionnelles

		private string _defaultBakServicePath;

		/// <summary>
		/// Retourne le chemin par défaut des répertoires d'émission et de réception
		/// </summary>
		public string DefaultBankServicePath
		{
			get
			{
				// Resolved on first access and cached afterwards. A null or empty cached value
				// causes resolution to run again on the next access.
				if (string.IsNullOrEmpty(_defaultBakServicePath))
				{
					// A "Communication" value under this machine-wide key takes precedence. When
					// the key is missing or the value is empty, the common application data folder
					// is used instead.
					RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\SAGE\\Cbase");
					if (key != null)
					{
						// The cast throws InvalidCastException if the registry value is not a
						// string type.
						_defaultBakServicePath = (string)key.GetValue("Communication");
						if (string.IsNullOrEmpty(_defaultBakServicePath))
						{
							// Recus, Emis and Traites are created only when the Communication
							// folder is absent. An existing Communication folder that lacks one of
							// them is left unchanged. CreateDirectory also creates the missing
							// parent folders.
							if (!System.IO.Directory.Exists(UbiApplicationData.CommonApplicationData + "\\Sage\\Communication"))
							{
								System.IO.Directory.CreateDirectory(UbiApplicationData.CommonApplicationData + "\\Sage\\Communication\\Recus");
								System.IO.Directory.CreateDirectory(UbiApplicationData.CommonApplicationData + "\\Sage\\Communication\\Emis");
								System.IO.Directory.CreateDirectory(UbiApplicationData.CommonApplicationData + "\\Sage\\Communication\\Traites");
							}
							_defaultBakServicePath = UbiApplicationData.CommonApplicationData + "\\Sage\\Communication";
						}
						else
						{
							// A configured folder is created if it is missing, but no subfolders
							// are added to it.
							if (!System.IO.Directory.Exists(_defaultBakServicePath))
								System.IO.Directory.CreateDirectory(_defaultBakServicePath);
						}
					}
					else
					{
						// This has the same fallback as the empty-value case above, used when the
						// registry key does not exist at all.
						if (!System.IO.Directory.Exists(UbiApplicationData.CommonApplicationData + "\\Sage\\Communication"))
						{
							System.IO.Directory.CreateDirectory(UbiApplicationData.CommonApplicationData + "\\Sage\\Communication\\Recus");
							System.IO.Directory.CreateDirectory(UbiApplicationData.CommonApplicationData + "\\Sage\\Communication\\Emis");
							System.IO.Directory.CreateDirectory(UbiApplicationData.CommonApplicationData + "\\Sage\\Communication\\Traites");
						}
						_defaultBakServicePath = UbiApplicationData.CommonApplicationData + "\\Sage\\Communication";
					}
				}

				return _defaultBakServicePath;
			}
		}
		/// <summary>
		/// Retourne vrai si on a le droit d'utiliser les données tel bac
		/// </summary>
		public bool CanUseTelbacData
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Copyright pour les méthodes d'impression
		/// </summary>
		public string RdlcCopyright
		{
		    get { return Resources.Copyright;
            }
		}

		#endregion
	}
}
