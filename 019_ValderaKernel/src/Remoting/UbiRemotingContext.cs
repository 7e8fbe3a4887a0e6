using System;

namespace Valdera.Kernel.Remoting
{
    /// <summary>
    /// What a client sends with each remote call: who calls, from which machine.
    /// </summary>
    [Serializable]
    public class UbiRemotingContext
    {
        public UbiRemotingContext()
        {
            MachineName = Environment.MachineName;
            UserName = Environment.UserName;
        }

        public string MachineName { get; private set; }

        public string UserName { get; private set; }
    }
}
