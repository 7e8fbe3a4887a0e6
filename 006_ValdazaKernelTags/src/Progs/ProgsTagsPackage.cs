/*
 * Startup hook for the prog tag set. It takes the running server and its world and calls Verify on
 * three element factories. It then registers a ProgCompileContextExtender under the key "prog" and
 * binds each prog element factory to the tag name the world will recognise.
 */
namespace Valdaza.Kernel.Tags.Progs
{
    using Valdaza.Kernel.Core.Server;
    using Valdaza.Kernel.Core.Compiler;
    using Valdaza.Kernel.Tags.Progs.Helpers;

    public class ProgsTagsPackage
    {
        public static void Init()
        {
            ValdazaServer valdazaServer = ValdazaServer.Server;
            ValdazaWorld world = valdazaServer.World;

            // Verify runs on the component, member and statement factories before any alias is
            // added. The first two are the factories that report IsAbstract true.
            ValdazaComponent.FACTORY.Verify();
            ValdazaMember.FACTORY.Verify();
            ValdazaStatement.FACTORY.Verify();

            valdazaServer.RegisterCompileContextExtenders("prog", new ProgCompileContextExtender());

            // Статические алиасы
            world.AddAlias(ValdazaAssign.FACTORY,    "valdaza-prog:assign");
            world.AddAlias(ValdazaComponent.FACTORY, "valdaza-prog:component");
            world.AddAlias(ValdazaEval.FACTORY,      "valdaza-prog:eval");
            world.AddAlias(ValdazaMethod.FACTORY,    "valdaza-prog:method");
            world.AddAlias(ValdazaParam.FACTORY,     "valdaza-prog:param");
            // ValdazaProg is the one factory bound to a bare name, "prog", rather than a name
            // under the valdaza-prog: prefix.
            world.AddAlias(ValdazaProg.FACTORY,      "prog");
            world.AddAlias(ValdazaProperty.FACTORY,  "valdaza-prog:property");
        }
    }
}
