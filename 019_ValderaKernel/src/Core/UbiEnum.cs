using System;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core
{
    [Serializable]
    public class UbiEnum : UbiValue
    {
        [Serializable]
        public class Domain : UbiDomain
        {
        }
    }
}
