using System;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// What an application says of itself to the services it calls: its name and version.
    /// Serializable, so it travels by value to a remote agent.
    /// </summary>
    [Serializable]
    public class UbiAppInformations
    {
        public string Name { get; set; }

        public string Version { get; set; }
    }
}
