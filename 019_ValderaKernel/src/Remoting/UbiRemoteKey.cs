using System;

namespace Valdera.Kernel.Remoting
{
    /// <summary>
    /// Designates an object across processes: the name of its interface, the unique index its key
    /// is written in (null for the primary key) and the key text.
    /// </summary>
    [Serializable]
    public class UbiRemoteKey
    {
        public UbiRemoteKey(string interfaceName, string uniqueIndexName, string key)
        {
            InterfaceName = interfaceName;
            UniqueIndexName = uniqueIndexName;
            Key = key;
        }

        public string InterfaceName { get; private set; }

        public string UniqueIndexName { get; private set; }

        public string Key { get; private set; }
    }
}
