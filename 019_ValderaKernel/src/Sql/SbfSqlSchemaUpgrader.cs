using System.Collections.Generic;

namespace Valdera.Kernel.Sql
{
    public static class SbfSqlSchemaUpgrader
    {
        public delegate void CommandsLauncherDelegate(IEnumerable<string> commands);
    }
}
