using System;

namespace Bratania.Shell.Kernel
{
    /// <summary>
    /// How the shell reaches the portal: the URL of its web service.
    /// </summary>
    [Serializable]
    public class BrataniaConfigurationInfo
    {
        public string DeclarationSageUrl { get; set; }
    }
}
