namespace Valdera.Kernel.Meta
{
    public class SbfQueryContext
    {
        public enum QueryTargetEnum
        {
            Auto,
            Cache,
            Database
        }

        public enum QueryModeEnum
        {
            Query,
            Delete
        }
    }
}
