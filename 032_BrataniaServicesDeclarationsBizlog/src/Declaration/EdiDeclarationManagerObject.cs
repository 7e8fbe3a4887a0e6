using System;
using Bratania.Services.Declarations.Model.Declaration;
using Valdera.Kernel.Core;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;

namespace Bratania.Services.Declarations.Bizlog.Declaration
{
  /// <summary>
  /// EdiDeclarationManagerObject implements the Bizlog behavior of the manager
  /// <c>EdiDeclarationManagerModel</c>: it finds the declarations and their status details in the
  /// cache of its main manager.
  /// </summary>
  [Serializable]
  public class EdiDeclarationManagerObject : UbiManagerObject, IEdiDeclarationManager
  {
    #region "Factory"

    /// <summary>
    /// Factory associated to the type EdiDeclarationManagerObject; it makes the factories of the
    /// declarations and of their status details.
    /// </summary>
    [Serializable]
    public sealed new class Factory : EdiDeclarationManagerModel
    {
      public Factory(UbiBaseWorld world)
        : base(world, typeof(EdiDeclarationManagerObject), "EdiDeclarationManager", "DeclarationManager")
      {
      }

      protected override void InitSubFactories()
      {
        DeclarationModel = new EdiDeclarationObject.Factory(WorldObject);
        StatusDetailModel = new EdiStatusDetailObject.Factory(WorldObject);
      }
    }

    #endregion

    #region "Constructors"

    protected EdiDeclarationManagerObject(Factory factory, UbiMainManager mainManager)
      : base(factory, mainManager)
    {
    }

    #endregion

    private Factory ManagerFactory
    {
      get { return (Factory)GetFactory(); }
    }

    public EdiDeclaration GetDeclaration(string sbmId)
    {
      EdiDeclarationModel model = ManagerFactory.DeclarationModel;
      return (EdiDeclaration)MainManager.Cache.BizlogLookupObject(model.GetIndexByName("IdxSecondaryKey"), UbiBaseObject.PositionEnum.Equal, new object[] { sbmId });
    }

    public EdiStatusDetail GetStatusDetail(string declarationId, string taxDebtorId, string recipientId, string facilityId, UbiDate periodBegin, UbiDate periodEnd, string statusId)
    {
      EdiStatusDetailModel model = ManagerFactory.StatusDetailModel;
      return (EdiStatusDetail)MainManager.Cache.BizlogLookupObject(model.GetIndexByName("IdxSecondaryKey"), UbiBaseObject.PositionEnum.Equal,
        new object[] { declarationId, taxDebtorId, recipientId, facilityId, periodBegin, periodEnd, statusId });
    }

    /// <summary>
    /// The label of the type in the declarations' resources, or its name when it has none.
    /// </summary>
    public string ConvertStringDeclarationTypeEnumToLabel(EdiDeclarationDeclarationTypeEnum type)
    {
      return UbiCSharpEnum.Domain.GetEnumLabel(type) ?? type.ToString();
    }
  }
}
