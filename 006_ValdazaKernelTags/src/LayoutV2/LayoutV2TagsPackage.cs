/*
 * Registers the LayoutV2 layout tags with the server world. Init reads the world from
 * ValdazaServer.Server, so the server and its world must exist before it is called. It then runs
 * Verify on the layout description factory and maps each element factory to its tag aliases.
 */
using Valdaza.Kernel.Core.CoreElements;
using Valdaza.Kernel.Core.Server;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tags.LayoutV2
{
  public class LayoutV2TagsPackage
  {
    public static void Init()
    {
      // The world is read once, and every alias below is added to this same instance.
      ValdazaWorld world = ValdazaServer.Server.World;

      //#cs { ValdazaLayoutDesc.Verify()
      ((UbiDomain)ValdazaLayoutDesc.FACTORY).Verify();
      //#ce

      //#cs { Aliases
      world.AddAlias((UbiDomain)ValdazaAssocZoneAction.FACTORY, "valdaza-layout:assocZoneAction");
      world.AddAlias((UbiDomain)ValdazaAssocZoneParam.FACTORY, "valdaza-layout:assocZoneParam");
      world.AddAlias((UbiDomain)ValdazaAssocZonePosition.FACTORY, "valdaza-layout:assocZonePosition");
      world.AddAlias((UbiDomain)ValdazaElementDelimiter.FACTORY, "valdaza-layout:elementDelimiter");
      // Unlike the others, this alias has no "valdaza-layout" prefix, so the layout element is looked
      // up by the bare name.
      world.AddAlias((UbiDomain)ValdazaLayout.FACTORY, "layout"); // Global namespace
      // Block, cell, row, table and param each get a long and a short alias, so either tag name
      // creates the same element type.
      world.AddAlias((UbiDomain)ValdazaLayoutBlock.FACTORY, "valdaza-layout:layoutBlock");
      world.AddAlias((UbiDomain)ValdazaLayoutBlock.FACTORY, "valdaza-layout:block");
      world.AddAlias((UbiDomain)ValdazaLayoutCell.FACTORY, "valdaza-layout:layoutCell");
      world.AddAlias((UbiDomain)ValdazaLayoutCell.FACTORY, "valdaza-layout:cell");
      // This alias is added only after the Verify call above has run on the same factory.
      world.AddAlias((UbiDomain)ValdazaLayoutDesc.FACTORY, "valdaza-layout:layoutDesc");
      world.AddAlias((UbiDomain)ValdazaLayoutDescription.FACTORY, "valdaza-layout:layoutDescription");
      world.AddAlias((UbiDomain)ValdazaLayoutRow.FACTORY, "valdaza-layout:layoutRow");
      world.AddAlias((UbiDomain)ValdazaLayoutRow.FACTORY, "valdaza-layout:row");
      world.AddAlias((UbiDomain)ValdazaLayoutTable.FACTORY, "valdaza-layout:layoutTable");
      world.AddAlias((UbiDomain)ValdazaLayoutTable.FACTORY, "valdaza-layout:table");
      world.AddAlias((UbiDomain)ValdazaLayoutParam.FACTORY, "valdaza-layout:layoutParam");
      world.AddAlias((UbiDomain)ValdazaLayoutParam.FACTORY, "valdaza-layout:param");
      world.AddAlias((UbiDomain)ValdazaRegionDelimiter.FACTORY, "valdaza-layout:regionDelimiter");
      world.AddAlias((UbiDomain)ValdazaLayoutHeader.FACTORY, "valdaza-layout:layoutHeader");
      //#ce
    }

  }
} 
