using System.Resources;

namespace Bratania.Services.BankEbics.Model.Bank
{
  /// <summary>
  /// Texts of the bank models, read from the embedded resources
  /// "Bratania.Services.BankEbics.Model.Bank.BkEBankBaseStrings".
  /// </summary>
  public class BkEBankBaseStrings
  {
    private static ResourceManager _resourceManager;

    protected BkEBankBaseStrings()
    {
    }

    public static ResourceManager ResourceManager
    {
      get
      {
        if (_resourceManager == null)
        {
          _resourceManager = new ResourceManager("Bratania.Services.BankEbics.Model.Bank.BkEBankBaseStrings", typeof(BkEBankBaseStrings).Assembly);
        }
        return _resourceManager;
      }
    }
  }
}
