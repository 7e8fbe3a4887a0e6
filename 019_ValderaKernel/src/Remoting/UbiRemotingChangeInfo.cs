using System;

namespace Valdera.Kernel.Remoting
{
    [Serializable]
    public class UbiRemotingChangeInfo
    {
        [Serializable]
        public class ClassInfo
        {
        }
    }
}
