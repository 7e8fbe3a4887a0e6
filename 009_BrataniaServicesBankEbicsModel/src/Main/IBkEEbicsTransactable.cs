using System;

namespace Bratania.Services.BankEbics.Model.Main
{
  /// <summary>
  /// An EBICS object, identified by its InstanceId.
  /// </summary>
  public interface IBkEEbicsTransactable
  {
    Guid InstanceId { get; }
  }
}
