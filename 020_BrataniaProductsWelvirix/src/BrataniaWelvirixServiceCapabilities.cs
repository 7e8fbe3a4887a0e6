using System;
using System.Resources;
using Bratania.Products.Welvirix.Properties;
using Bratania.Services.BankEbics.Adaptor;
using Bratania.Services.BankEbics.Protocol;
using Bratania.Shell.Adaptor;
using Bratania.Shell.Desktop;
using Bratania.Shell.Kernel;
using Bratania.Shell.Model.Services;
using Sage.Common.Tools.Configuration;
using Valdera.Kernel.Core;

namespace Bratania.Products.Welvirix
{
	/// <title>BrataniaWelvirixServiceCapabilities</title>
	/// <summary>Classe BrataniaWelvirixServiceCapabilities</summary>
	public class BrataniaWelvirixServiceCapabilities : BrataniaServiceCapabilities
	{
		#region ProductInformations

		/// <summary>
		/// Retourne le type du produit
		/// </summary>
		public BrataniaServiceCapabilitiesProductTypeEnum ProductType
		{
			get
			{
				// The product type is fixed and does not depend on configuration.
				return BrataniaServiceCapabilitiesProductTypeEnum.SageLigne100;
			}
		}

		/// <summary>
		/// Indique si ce produit dispose d'une documentation
		/// </summary>
		public bool HasIntegratedHelp()
		{
			return true;
		}

		/// <summary>
		/// Retourne le nom de la bdd
		/// </summary>
		public  string DataBaseFileName
		{
			get
			{
				return "Welvirix";
			}
		}

		/// <summary>
		/// Retourne le nom commercial du produit
		/// </summary>
		public  string ProductName
		{
			get
			{
				return Resources.ProductName;
			}
		}
		/// <summary>
		/// Retourne l'id du produit
		/// </summary>
		public  string ProductId
		{
			get
			{
				return "Pilote";
			}
		}

		/// <summary>
		/// Retourne la version du produit
		/// </summary>
		public  string ProductVersion
		{
			get
			{
				return BrataniaEnvironment.ProductVersion;
			}
		}


		/// <summary>
		/// Retourne la version molecule du produit
		/// </summary>
		public string ProductInternalVersion
		{
			get
			{
				return BrataniaEnvironment.InternalVersion;
			}
		}

		/// <summary>
		/// Retourne l'Id de l'ediw
		/// </summary>
		public virtual string ProductIDDN
		{
			get
			{
				return BrataniaShellDesktopBaseStrings.ProductIDDN;
			}
		}


		/// <summary>
		/// Retourne le nom mère commerciale de l'entreprise
		/// </summary>
		public  string CompanyName
		{
			get
			{
				return Resources.CompanyName;
			}
		}


		/// <summary>
		/// Retourne le nom du portail qui fournie Ebics/Archive
		/// </summary>
		public  string AuthorizationPortalName
		{
			get
			{
				return BrataniaProductsWelvirixStringsBase.AuthorizationPortalName;
			}
	 	}

		/// <summary>
		/// Retourne le nom du portail qui fournie DSIJ
		/// </summary>
		public string AuthorizationEdiName
		{
			get
			{
				return BrataniaProductsWelvirixStringsBase.AuthorizationEdiName;
			}
		}
		/// <summary>
		/// Retourne le nom du portail qui fournit l'archivage
		/// </summary>
		public string AuthorizationPortalArchiveName
		{
			get
			{
				return BrataniaProductsWelvirixStringsBase.AuthorizationPortalArchiveName;
			}
		}


		/// <summary>
		/// Retourne le code OPCO du service
		/// </summary>
		public Bratania.Shell.Kernel.ServiceOpCoCodeEnum OpCoCode
		{
			get
			{
				return Bratania.Shell.Kernel.ServiceOpCoCodeEnum.SagePME;
			}
		}
		#endregion

		#region AvailableImages

		/// <summary>
		/// Retourne  l'icone de l'application
		/// </summary>
		public object ApplicationIcon
		{
			get
			{
				return Resources.Pilote;
			}
		}

		/// <summary>
		/// Retourne l'image de la boite "A Propos"
		/// </summary>
		public object AboutDialogImage
		{
			get
			{
				// A new Bitmap is built from the icon on every access.
				return Resources.Pilote.ToBitmap();
			}
		}

      

		/// <summary>
		/// Retourne le texte de copyright pour la boite "A Propos"
		/// </summary>
		public string CopyrightText
		{
			get
			{
				return Resources.LabelCopyright;
			}
		}

		/// <summary>
		/// Retourne l'image à utiliser dans l'entête de la boite de dialogue "A Propos"
		/// </summary>
		public object AboutBackgroundImage
		{
			get
			{
				return Resources.AboutBackgroundImage;
			}
		}

		/// <summary>
		/// Retourne l'image de démarrage de l'application
		/// </summary>
		public object ApplicationSplashScreen
		{
			get
			{
				return Resources.SplashSage;
			}
		}

		/// <summary>
		/// Retourne l'image d'information pour les assistants
		/// </summary>
		public object InfoWizardImage
		{
			get
			{
				return Resources.InfoWizard;
			}
		}

		/// <summary>
		/// Retourne l'image des petits assitants
		/// </summary>
		public object WizardSmallImage
		{
			get
			{
				return Resources.WizardSmallImage;
			}
		}

		#endregion

		#region Methods
		/// <summary>
		/// Retourne le chemin complet du fichier d'aide 
		/// </summary>
		public string HelpFullPath
		{
			// The path is built from the installation folder without checking that the file
			// exists.
			get { return UbiApplicationData.InstallationFolder + "\\Help\\Fra\\WelviRix.chm"; }
		}

		/// <summary>
		/// Retourne vrai si la licence DUE est valide
		/// </summary>
		/// <returns>True si valide</returns>
		public bool IsUsabledDue()
		{
			return true;
		}

		/// <summary>
		/// Retourne vrai si la licence Aed est valide 
		/// </summary>
		/// <returns>True si valide</returns>
		public virtual bool IsUsabledAed()
		{
			return true;
		}

		/// <summary>
		/// Retourne vrai si la licence DadsuAssurance est valide
		/// </summary>
		/// <returns>True si valide</returns>
		public virtual bool IsUsabledDadsu_Assur()
		{
			return true;
		}

		/// <summary>
		/// Retourne vrai si la licence Ijss est valide
		/// </summary>
		/// <returns>True si valide</returns>
		public virtual bool IsUsabledIjss()
		{
			// Ijss is the only licence reported as unusable here. It is virtual, so derived
			// products may override it.
			return false;
		}

		/// <summary>
		/// Retourne vrai si la licence SEPA est valide 
		/// </summary>
		/// <returns>True si valide</returns>
		public bool IsUsabledEdiPmt()
		{
			return true;
		}

		/// <summary>
		/// Retourne vrai si la licence Archive est valide
		/// </summary>
		/// <returns>True si valide</returns>
		public bool IsUsabledArchive()
		{
			return true;
		}

		/// <summary>
		///  Retourne vrai si la licence Ebics est valide
		/// </summary>
		/// <returns>True si valide</returns>
		public bool IsUsabledEbics()
		{
			return true;
		}

		/// <summary>
		/// Affiche les CGU au lancement de l'application
		/// </summary>
		public bool IsValidateCGU()
		{
			return true;
		}

		/// <summary>
		/// Retourne l'index dans l'image liste
		/// </summary>
		public int IndexPortailImage
		{
			get
			{
				// This is an index into the image list selected by IndexPortailImageList, which is
				// 0.
				return 7;
			}
		}

		/// <summary>
		/// Retourne l'index de l'image liste
		/// </summary>
		public int IndexPortailImageList
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Retourne le nom complet de l'application pour les splash
		/// </summary>
		public string FullApplicationName
		{
			get
			{
				return Resources.FullApplicationName;
			}
		}

		/// <summary>
		/// Retourne le message d'erreur du test bdd
		/// </summary>
		public string ErrorDucsTestMessage
		{
			get
			{
				return BrataniaProductsWelvirixStringsBase.ErrorDucsTestMessage;
			}
		}

		/// <summary>
		/// Fixe la possibilité d'avoir des observers
		/// </summary>
		public bool NotificationActive
		{
			get
			{
				// This reads false when "Proxy.Observers.Enabled" is absent from the
				// configuration.
				return SctConfiguration.GetBooleanValue("Proxy.Observers.Enabled", false);
			}
			set
			{
				SctConfiguration.SetBooleanValue("Proxy.Observers.Enabled", value);
			}
		}

		/// <summary>
		/// Retourne si le BizlogFactoryFactory est un proxy
		/// </summary>
		public bool IsProxy
		{
			get
			{
				// The configuration is read once per instance, so later changes are not seen. Only
				// the exact, case-sensitive value "Proxy" yields true.
				if (!_isProxy.HasValue)
				{
					if (SctConfiguration.GetStringValue("Application.DataAccessLayer")=="Proxy")
					{
						_isProxy = true;
					}
					else
					{
						_isProxy = false;
					}
				}
				return _isProxy.Value;
			}
			set
			{
				_isProxy = value;
			}
		}

		private bool? _isProxy;

		/// <summary>
		/// Retourne l'image de mise à jour
		/// </summary>
		public object SageUpdateImage
		{
			get
			{
				return Resources.SageUpdateImage;
			}
		}
		/// <summary>
		/// Retourne le nom du produit interne
		/// </summary>
		public string ProductInternalName
		{
			get
			{
				return "Sage.FR.PME.Direct";
			}
		}
		/// <summary>
		/// Retourne l'image du toaster pour les notifications
		/// </summary>
		public object ToasterBackground
		{
			get
			{
				return Resources.ToasterPanelBackground;
			}
		}

		/// <summary>
		/// Retourne vrai si on a le droit de faires les Edi en rib/rib
		/// </summary>
		public bool IsEdiRibToIban()
		{
			return true;
		}

	    public void ByCommandLine(string command)
	    {
            // The command is expected to have a three-character prefix, "/A_", "/S_", "/T_" or
            // "/F_", followed by a parameter that may be quoted. A command shorter than three
            // characters throws ArgumentOutOfRangeException at Substring, and a null command
            // throws NullReferenceException.
            BrataniaAdaptorManager _adaptorManager=new BrataniaAdaptorManager();
            ((IBrataniaOptionSet)_adaptorManager).SetOption("launchArgs", "VATBankEbics");
            UbiAppInformations appInfo=_adaptorManager.ApplicationInfo;
            _adaptorManager.PortalInfo.PortalName="SageFrance";
            // The cast throws InvalidCastException if the adaptor registered for this GUID is not
            // an EbicsAdaptor.
            EbicsAdaptor bebiAdaptor=(EbicsAdaptor)_adaptorManager.GetAdaptor(typeof(IEbicsAdaptor).GUID);
            BankEbicsOrder order=bebiAdaptor.CreateBankEbicsOrder();
	        string param = command.Substring(3);
            // At most one leading quote and one trailing quote are stripped, each independently.
            // For example, "/A_\"x.txt\"" gives x.txt, and a lone quote gives an empty string.
            if (param.StartsWith("\""))
                param = param.Substring(1);
            if (param.EndsWith("\""))
                param = param.Substring(0, param.Length - 1);
            // An unknown prefix leaves OrderType as CreateBankEbicsOrder set it. The transfer
            // still runs with the parameter.
            if (command.StartsWith("/A_"))
                order.OrderType = BkEBankEbicsOrderType.ServiceName;
            else if (command.StartsWith("/S_"))
                order.OrderType = BkEBankEbicsOrderType.Session;
            else if (command.StartsWith("/T_"))
                order.OrderType = BkEBankEbicsOrderType.ServiceType;
            else if (command.StartsWith("/F_"))
                order.OrderType = BkEBankEbicsOrderType.Fichier;
            order.Parameter = param;
	        bebiAdaptor.ExecuteTransfert(order);
	    }

        /// <summary>
        /// Retourne vrai si le composant CERFA-TVA est installé
        /// </summary>
        public bool IsUsableCerfaTva
        {
            get
            {
                return true;
            }
        }
        #endregion
    }
}
