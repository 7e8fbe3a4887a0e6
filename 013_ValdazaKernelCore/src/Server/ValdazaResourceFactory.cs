using System.Text;
using Valdaza.Kernel.Core.Core;

namespace Valdaza.Kernel.Core.Server
{
    /// <summary>
    /// Define resources for a specific Valdaza module
    /// </summary>
    public sealed class ValdazaResourceFactory : ValdazaFactory
    {
        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <param name="factory">factory</param>
        public ValdazaResourceFactory(ValdazaResourceFactory factory):base(factory)
        {
            // Copy constructor: the base constructor copies the base part and these two names are
            // copied here, so factory must not be null.
            ResourceName = factory.ResourceName;
            ResourcePrefix = factory.ResourcePrefix;
        }

        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <param name="resourceName">resourceName</param>
        /// <param name="resourcePrefix">resourcePrefix</param>
        /// <param name="packagePath">packagePath</param>
        /// <param name="classPrefix">classPrefix</param>
        public ValdazaResourceFactory(string resourceName, string resourcePrefix, string packagePath, string classPrefix)
            : base(packagePath, classPrefix)
        {
            ResourceName = resourceName;
            ResourcePrefix = resourcePrefix;
        }

        /// <summary>
        /// Creates a new <code>ValdazaResourceFactory</code> instance.
        /// </summary>
        /// <param name="resourceName">component name</param>
        /// <param name="packagePath">base package</param>
        /// <param name="classPrefix">class name to use as prefix for components</param>
        public ValdazaResourceFactory(string resourceName, string packagePath, string classPrefix)
            : base(packagePath, classPrefix)
        {
            // With this overload ResourcePrefix stays null.
            ResourceName = resourceName;
        }


        /// <summary>
        /// Creates a new <code>ValdazaResourceFactory</code> instance.
        /// </summary>
        public ValdazaResourceFactory()
        {
            // Both names start null and can be set through the public setters.
            ResourceName = null;
            ResourcePrefix = null;
        }

        /// <summary>Creates resource dump.</summary>
        /// <returns>dump</returns>
        override
        public string ToString()
        {
            // 500 is only the initial capacity; the builder grows for longer values. A null name
            // appends nothing after its label.
            var sb = new StringBuilder(500);

            sb.Append("resourceName        : ");
            sb.Append(ResourceName);
            sb.Append("\n");
            sb.Append("resourcePrefix      : ");
            sb.Append(ResourcePrefix);
            sb.Append("\n");

            return sb.ToString();
        }

        /// <summary>
        /// Gets or sets resourceName
        /// </summary>
        public string ResourceName
        {
            set; get;
        }

        /// <summary>
        /// Gets or sets resourcePrefix
        /// </summary>
        public string ResourcePrefix
        {
            set; get;
        }
    }
}
