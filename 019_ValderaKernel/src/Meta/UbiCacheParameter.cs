namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// A parameter declared by a world, whose value each cache of the world holds in slot Index.
    /// </summary>
    public class UbiCacheParameter
    {
        private readonly int _index;

        public UbiCacheParameter(int index)
        {
            _index = index;
        }

        public int Index
        {
            get { return _index; }
        }
    }
}
