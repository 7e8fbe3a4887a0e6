using System;

namespace Bratania.Shell.Adaptor
{
    /// <summary>
    /// The product that calls a service: its code, its serial number, its name and its version.
    /// </summary>
    [Serializable]
    public class BrataniaApplicationInfo
    {
        public string ProductId { get; set; }

        public string SerialNumber { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }
    }
}
