using System;

namespace Valdera.Kernel.Remoting
{
    [Serializable]
    public class UbiRemoteKey
    {
    }
}
