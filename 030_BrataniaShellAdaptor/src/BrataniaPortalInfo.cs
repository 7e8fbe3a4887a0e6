using System;

namespace Bratania.Shell.Adaptor
{
    /// <summary>
    /// The portal the calling application works with. Sent by value to the agents.
    /// </summary>
    [Serializable]
    public class BrataniaPortalInfo
    {
        public string PortalName { get; set; }
    }
}
