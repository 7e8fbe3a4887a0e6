using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Bratania.Services.BankEbics.Model.Main
{
  /// <summary>
  /// Base of the EBICS models: every object is identified by its InstanceId, the primary key
  /// IdxPrimaryKey that the relations of the other models look up.
  /// </summary>
  [Serializable]
  public abstract class BkEEbicsTransactableModel : UbiBaseObject.Factory
  {
    public readonly UbiProperty InstanceIdProperty;

    protected BkEEbicsTransactableModel(UbiBaseWorld world, Type type, string name, string externalName)
      : base(world, type, name, externalName)
    {
      InstanceIdProperty = new UbiProperty(this, "InstanceId", UbiGuid.DefaultDomain, UbiProperty.Flags.NotNull | UbiProperty.Flags.Key);
      MakePrimaryKey("IdxPrimaryKey", new UbiProperty[] { InstanceIdProperty });
    }
  }
}
