/*
 * Makes the resource manager for the resources named after this class in this assembly on the
 * first read of ResourceManager, keeps it in a static field and returns that same instance on
 * later reads.
 */
namespace Bratania.Shell.Model.Shared
{
    using global::System;

    /// <summary>
    /// The labels of the members of the shell's enums ("EnumType_Member").
    /// </summary>
    public class BrataniaSharedBaseStrings
    {
        private static global::System.Resources.ResourceManager _resourceManager;

        /// <summary>
        /// Internal, so only this assembly can make an instance; the member shown is static.
        /// </summary>
        internal BrataniaSharedBaseStrings()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(_resourceManager, null))
                {
                    _resourceManager = new global::System.Resources.ResourceManager("Bratania.Shell.Model.Shared.BrataniaSharedBaseStrings", typeof(BrataniaSharedBaseStrings).Assembly);
                }
                return _resourceManager;
            }
        }
    }
}
