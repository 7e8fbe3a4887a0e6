using System.Reflection;

namespace Bratania.Shell.Kernel
{
    /// <summary>
    /// The versions of the installed shell: the product version (its informational version) and
    /// the internal build version (its assembly version).
    /// </summary>
    public static class BrataniaEnvironment
    {
        public static string ProductVersion
        {
            get
            {
                AssemblyInformationalVersionAttribute attribute = (AssemblyInformationalVersionAttribute)typeof(BrataniaEnvironment).Assembly
                    .GetCustomAttribute(typeof(AssemblyInformationalVersionAttribute));
                return attribute == null ? InternalVersion : attribute.InformationalVersion.Split('+')[0];
            }
        }

        public static string InternalVersion
        {
            get { return typeof(BrataniaEnvironment).Assembly.GetName().Version.ToString(); }
        }
    }
}
