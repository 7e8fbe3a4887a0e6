using System;
using Valdera.Kernel.Core;

namespace Bratania.Shell.Adaptor
{
    /// <summary>
    /// The calling application as the Bratania services see it: its name and version, its product
    /// id and serial number. Sent by value to the agents.
    /// </summary>
    [Serializable]
    public class BrataniaApplicationInfo : UbiAppInformations
    {
        public string ProductId { get; set; }

        public string SerialNumber { get; set; }
    }
}
