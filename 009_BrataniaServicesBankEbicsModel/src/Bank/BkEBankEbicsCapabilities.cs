using Bratania.Shell.Model.EvleRa;
using Bratania.Shell.Model.Services;

namespace Bratania.Services.BankEbics.Model.Bank
{
  /// <summary>
  /// What a product offers the EBICS bank service: its portal addresses and post data, its
  /// subscription rights and the look of its printed reports.
  /// </summary>
  public interface BkEBankEbicsCapabilities : BrataniaServiceCapabilities
  {
    string AuthorizationBankEbicsPortalUrl { get; }

    string DefaultAuthorizationPortalUrl { get; }

    bool HasInformationUrl();

    EbicsRights DroitAbonnement { get; set; }

    string GetAuthorizationPostData(string login, string password);

    string DefaultEbicsServiceUrl { get; }

    bool IsCryptoApi { get; set; }

    bool FichierTemoin { get; set; }

    string RdlcImageEntete { get; }

    string RdlcImageFiller { get; }

    string RdlcImageLogo { get; }

    object RdlcCouleurTitre { get; }

    object RdlcCouleurSousTitre { get; }

    object RdlcCouleurBkBandeau { get; }
  }
}
